// Replaces part of iText 7 (iText.Kernel.Utils): appends the pages of other documents.
using iText.Kernel.Pdf;

namespace iText.Kernel.Utils;

public class PdfMerger(PdfDocument destination)
{
    public PdfMerger Merge(PdfDocument from, int fromPage, int toPage)
    {
        from.CopyPagesTo(fromPage, toPage, destination);
        return this;
    }
}
