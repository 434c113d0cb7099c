namespace Scan.Domain.Shared.Enums;

public enum BarcodeType
{
    QrCode = 1,
    Ean13 = 2
}
