// Replaces part of iText 7 (iText.Kernel.Events): document events; END_PAGE is raised for every page when the document closes.
using iText.Kernel.Pdf;

namespace iText.Kernel.Events;

public class Event(string type)
{
    public string GetEventType() => type;
}

public class PdfDocumentEvent(string type, PdfDocument document, PdfPage page) : Event(type)
{
    public const string END_PAGE = "EndPdfPage";

    public PdfDocument GetDocument() => document;
    public PdfPage GetPage() => page;
}

public interface IEventHandler
{
    void HandleEvent(Event @event);
}
