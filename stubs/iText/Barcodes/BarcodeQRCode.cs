// Replaces part of iText 7 (iText.Barcodes.Qrcode): a QR code from a ZXing.Net matrix, drawn as a form of square modules.
using iText.Kernel.Colors;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Xobject;
using PdfSharp.Drawing;
using ZXing.QrCode.Internal;
using ZxLevel = ZXing.QrCode.Internal.ErrorCorrectionLevel;

namespace iText.Barcodes.Qrcode;

public enum EncodeHintType { ERROR_CORRECTION }

public class ErrorCorrectionLevel
{
    public static readonly ErrorCorrectionLevel L = new(ZxLevel.L);
    public static readonly ErrorCorrectionLevel M = new(ZxLevel.M);
    public static readonly ErrorCorrectionLevel Q = new(ZxLevel.Q);
    public static readonly ErrorCorrectionLevel H = new(ZxLevel.H);

    private ErrorCorrectionLevel(ZxLevel level) => Level = level;

    internal ZxLevel Level { get; }
}

public class BarcodeQRCode(string code, IDictionary<EncodeHintType, object> hints)
{
    public PdfFormXObject CreateFormXObject(Color foreground, float moduleSide, PdfDocument document)
    {
        var level = hints != null && hints.TryGetValue(EncodeHintType.ERROR_CORRECTION, out var l) ? (ErrorCorrectionLevel)l : ErrorCorrectionLevel.L;
        // ZXing's encoder matrix has no quiet zone, so the form holds only the symbol; iText's
        // QRCodeWriter adds a four-module margin.
        var matrix = Encoder.encode(code, level.Level).Matrix;
        var size = matrix.Width * moduleSide;
        return new PdfFormXObject
        {
            Width = size,
            Height = size,
            Paint = g =>
            {
                var brush = new XSolidBrush(foreground.X);
                for (var y = 0; y < matrix.Height; y++)
                {
                    for (int x = 0, run; x < matrix.Width; x += run + 1)
                    {
                        for (run = 0; x + run < matrix.Width && matrix[x + run, y] == 1; run++) { }
                        if (run > 0)
                        {
                            g.DrawRectangle(brush, x * moduleSide, size - (y + 1) * moduleSide, run * moduleSide, moduleSide);
                        }
                    }
                }
            }
        };
    }
}
