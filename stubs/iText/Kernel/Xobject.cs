// Replaces part of iText 7 (iText.Kernel.Pdf.Xobject): a form (barcode, QR) recorded once and drawn wherever it is placed.
using PdfSharp.Drawing;

namespace iText.Kernel.Pdf.Xobject;

public abstract class PdfXObject
{
    internal float Width { get; init; }
    internal float Height { get; init; }

    // Paints the form in its own space: origin at the lower left, y up.
    internal Action<XGraphics> Paint { get; init; }
}

public class PdfFormXObject : PdfXObject { }
