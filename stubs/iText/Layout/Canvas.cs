// Replaces part of iText 7 (iText.Layout.Canvas): a paragraph placed at a point of a page, wrapped to its width and turned by its angle.
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Element;
using iText.Layout.Properties;
using PdfSharp.Drawing;

namespace iText.Layout;

public class Canvas(PdfCanvas pdfCanvas, Rectangle rootArea)
{
    /// <summary>
    /// pageNumber is ignored in this stub: the paragraph goes on the page of the PdfCanvas this
    /// Canvas was built on, whereas iText draws it on the given page of the document.
    /// </summary>
    public Canvas ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment? textAlign, VerticalAlignment? vertAlign, float radAngle)
    {
        var font = p.Font.ToXFont(p.FontSize, p.Bold);
        var widths = new Dictionary<char, double>();
        double Width(string s) => s.Sum(ch => widths.TryGetValue(ch, out var w) ? w : widths[ch] = PdfCanvas.Measure(ch.ToString(), font) + p.CharSpacing);

        var lines = new List<string>();
        var max = p.Width ?? rootArea.GetWidth();
        foreach (var text in string.Concat(p.Texts.Select(t => t.Content)).Split('\n'))
        {
            int start = 0, space = -1;
            for (var i = 0; i < text.Length; i++)
            {
                if (i > start && Width(text[start..(i + 1)]) > max)
                {
                    var end = space > start ? space + 1 : i;
                    lines.Add(text[start..end]);
                    (start, space) = (end, -1);
                }

                if (text[i] == ' ')
                {
                    space = i;
                }
            }

            lines.Add(text[start..]);
        }

        var leading = p.FontSize * p.Leading;
        if (p.Height is { } height)
        {
            lines = lines.Take(Math.Max(1, (int)(height / leading))).ToList();
        }

        var top = vertAlign switch
        {
            VerticalAlignment.BOTTOM => lines.Count * leading,
            VerticalAlignment.MIDDLE => lines.Count * leading / 2,
            _ => 0
        };
        var brush = new XSolidBrush(p.Color.X);
        pdfCanvas.Draw(g =>
        {
            g.TranslateTransform(x, y);
            g.RotateTransform((radAngle + p.Rotation) * 180 / Math.PI);
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i].TrimEnd();
                var lx = (textAlign ?? p.Align) switch
                {
                    TextAlignment.CENTER => -Width(line) / 2,
                    TextAlignment.RIGHT => -Width(line),
                    _ => 0
                };
                var baseline = top - i * leading - p.FontSize * 0.8;
                foreach (var ch in p.CharSpacing == 0 ? new[] { line } : line.Select(c => c.ToString()))
                {
                    PdfCanvas.DrawString(g, ch, font, brush, lx, baseline);
                    lx += Width(ch);
                }
            }
        });
        return this;
    }
}
