namespace Scan.Domain.Shared.Enums;

public enum BarcodeType
{
    QrCode = 1,
    Ean13 = 2,
    // the names the readers, detectors and services use for the same two kinds
    Qr = QrCode, QR = QrCode, Matrix = QrCode, Datamatrix = QrCode,
    Ean = Ean13, Standard = Ean13
}
