// Replaces part of iText 7 (iText.Kernel.Font): a font for text on a page, at a size, drawn through PDFsharp.
using iText.IO.Font;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace iText.Kernel.Font;

public class PdfFont
{
    internal PdfFont(FontProgram program) => Family = program.Family;

    internal string Family { get; }

    internal static PdfFont Default { get; } = new(new FontProgram(FontResolver.DefaultFamily));

    internal XFont ToXFont(float size, bool bold = false) =>
        new(Family, size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
}

public static class PdfFontFactory
{
    // Every font is embedded with Unicode (Identity-H) encoding, whatever encoding is asked for.
    public static PdfFont CreateFont(FontProgram fontProgram, string encoding) => new(fontProgram);
}
