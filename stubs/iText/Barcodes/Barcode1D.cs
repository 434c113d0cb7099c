// Replaces part of iText 7 (iText.Barcodes): EAN-13 and interleaved 2 of 5 bars from ZXing.Net, drawn as a form with the code under them.
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Xobject;
using PdfSharp.Drawing;
using ZXing.OneD;

namespace iText.Barcodes;

public abstract class Barcode1D
{
    private PdfFont _font = PdfFont.Default;
    private float _x = 0.8f, _size = 8, _barHeight = 24;
    private float? _baseline;
    private string _code = string.Empty;

    protected Barcode1D(PdfDocument document) { }

    protected abstract bool[] Encode(string code);

    /// <summary>
    /// Ignored: BarcodeEAN always encodes EAN-13, whereas iText's also switches to EAN-8, UPC or
    /// supplement types.
    /// </summary>
    public void SetCodeType(int codeType) { }

    public void SetCode(string code) => _code = code;

    public void SetX(float x) => _x = x;

    public void SetBarHeight(float barHeight) => _barHeight = barHeight;

    public void FitWidth(float width) => _x = width / Encode(_code).Length;

    public void SetFont(PdfFont font) => _font = font;

    public void SetSize(float size) => _size = size;

    // The distance from the bottom of the bars down to the text baseline.
    public void SetBaseline(float baseline) => _baseline = baseline;

    public PdfFormXObject CreateFormXObject(Color barColor, Color textColor, PdfDocument document)
    {
        var modules = Encode(_code);
        var width = modules.Length * _x;
        var bottom = _font == null ? 0 : _baseline ?? _size;
        var (x, code, font) = (_x, _code, _font?.ToXFont(_size));
        var height = _barHeight;
        return new PdfFormXObject
        {
            Width = width,
            Height = bottom + height,
            Paint = g =>
            {
                var bars = new XSolidBrush(barColor.X);
                for (var i = 0; i < modules.Length; i++)
                {
                    if (modules[i])
                    {
                        g.DrawRectangle(bars, i * x, bottom, x, height);
                    }
                }

                if (font != null)
                {
                    // One centred line, unlike iText's EAN-13, which puts the first digit left of
                    // the bars and the rest in two groups.
                    PdfCanvas.DrawString(g, code, font, new XSolidBrush(textColor.X), (width - PdfCanvas.Measure(code, font)) / 2, 0);
                }
            }
        };
    }
}

public class BarcodeEAN(PdfDocument document) : Barcode1D(document)
{
    public const int EAN13 = 1;

    protected override bool[] Encode(string code) => new EAN13Writer().encode(code);
}

public class BarcodeInter25(PdfDocument document) : Barcode1D(document)
{
    protected override bool[] Encode(string code) => new ITFWriter().encode(code);
}
