// Replaces part of iText 7 (iText.Kernel.Pdf.Canvas): drawing on a page (text, rectangles, colours, placed forms) through PDFsharp.
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf.Xobject;
using PdfSharp.Drawing;

namespace iText.Kernel.Pdf.Canvas;

public class PdfCanvas
{
    private readonly List<XRect> _path = new();
    private XColor _fill = XColors.Black;
    private XColor _stroke = XColors.Black;
    private PdfFont _font;
    private float _fontSize;
    private float _lineX, _lineY, _x;

    public PdfCanvas(PdfPage page) : this(page, false) { }

    /// <summary>
    /// wrapOldContent is ignored in this stub, unlike iText, which wraps the page's existing
    /// content in a saved graphics state when it is true.
    /// </summary>
    public PdfCanvas(PdfPage page, bool wrapOldContent) => Page = page;

    public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document)
    {
        Page = contentStream.Page;
        Before = contentStream.Before;
    }

    internal PdfPage Page { get; }
    internal bool Before { get; }

    internal void Draw(Action<XGraphics> draw) => Page.Draw(Before, draw);

    /// <summary>
    /// Saves no state in this stub, unlike iText, which pushes the graphics state; colours and font
    /// set afterwards stay in force.
    /// </summary>
    public PdfCanvas SaveState() => this;

    public PdfCanvas SetFillColor(Color color)
    {
        _fill = color.X;
        return this;
    }

    public PdfCanvas SetStrokeColor(Color color)
    {
        _stroke = color.X;
        return this;
    }

    public PdfCanvas SetColor(Color color, bool fill) => fill ? SetFillColor(color) : SetStrokeColor(color);

    public PdfCanvas Rectangle(double x, double y, double width, double height)
    {
        _path.Add(new XRect(x, y, width, height));
        return this;
    }

    public PdfCanvas Fill() => EndPath(g => _path.ForEach(r => g.DrawRectangle(new XSolidBrush(_fill), r)));

    public PdfCanvas Stroke() => EndPath(g => _path.ForEach(r => g.DrawRectangle(new XPen(_stroke), r)));

    private PdfCanvas EndPath(Action<XGraphics> draw)
    {
        Draw(draw);
        _path.Clear();
        return this;
    }

    public PdfCanvas BeginText()
    {
        _lineX = _lineY = _x = 0;
        return this;
    }

    public PdfCanvas EndText() => this;

    public PdfCanvas SetFontAndSize(PdfFont font, float size)
    {
        _font = font;
        _fontSize = size;
        return this;
    }

    public PdfCanvas MoveText(double x, double y)
    {
        _x = _lineX += (float)x;
        _lineY += (float)y;
        return this;
    }

    public PdfCanvas ShowText(string text)
    {
        var font = _font.ToXFont(_fontSize);
        var (x, y) = (_x, _lineY);
        Draw(g => DrawString(g, text, font, new XSolidBrush(_fill), x, y));
        _x += (float)Measure(text, font);
        return this;
    }

    public PdfCanvas AddXObjectAt(PdfXObject xObject, float x, float y) =>
        AddXObjectWithTransformationMatrix(xObject, 1, 0, 0, 1, x, y);

    public PdfCanvas AddXObjectWithTransformationMatrix(PdfXObject xObject, float a, float b, float c, float d, float e, float f)
    {
        Draw(g =>
        {
            g.MultiplyTransform(new XMatrix(a, b, c, d, e, f));
            xObject.Paint(g);
        });
        return this;
    }

    // Text baseline at (x, y) of the y-up space.
    internal static void DrawString(XGraphics g, string text, XFont font, XBrush brush, double x, double y)
    {
        var state = g.Save();
        g.TranslateTransform(x, y);
        g.ScaleTransform(1, -1);
        g.DrawString(text, font, brush, 0, 0, XStringFormats.BaseLineLeft);
        g.Restore(state);
    }

    private static readonly XGraphics Measurer = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);

    internal static double Measure(string text, XFont font)
    {
        lock (Measurer)
        {
            return Measurer.MeasureString(text, font).Width;
        }
    }
}
