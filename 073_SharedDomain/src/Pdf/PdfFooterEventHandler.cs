/*
 * Draws a shared footer paragraph onto a PDF page when iText raises a document event for that
 * page.
 */
using iText.Kernel.Events;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace Shared.Domain.Pdf
{
    /// <summary>
    /// Writes the footer paragraph at the lower left of each page as the page ends.
    /// </summary>
    public class PdfFooterEventHandler : IEventHandler
    {
        private readonly Paragraph _footer;

        public PdfFooterEventHandler(Paragraph footer)
        {
            _footer = footer;
        }

        public void HandleEvent(Event @event)
        {
            // The cast requires the handler to be registered for document events; any other event
            // type throws InvalidCastException.
            var documentEvent = (PdfDocumentEvent)@event;
            var page = documentEvent.GetPage();
            var pageSize = page.GetPageSize();

            // The text is anchored 36 points from the left edge and 20 from the bottom,
            // bottom-left aligned, unrotated, and drawn on that page's own number through a fresh
            // Canvas per call.
            new Canvas(new PdfCanvas(page), pageSize)
                .ShowTextAligned(_footer,
                                    pageSize.GetLeft() + 36,
                                    pageSize.GetBottom() + 20,
                                    documentEvent.GetDocument().GetPageNumber(page),
                                    TextAlignment.LEFT,
                                    VerticalAlignment.BOTTOM,
                                    0f);
        }
    }
}
