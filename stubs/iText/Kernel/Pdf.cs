// Replaces part of iText 7 (iText.Kernel.Pdf): documents read, written or stamped through PDFsharp.
using iText.IO.Font;
using iText.Kernel.Events;
using iText.Kernel.Geom;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Sharp = PdfSharp.Pdf;

namespace iText.Kernel.Pdf;

public class PdfReader(Stream stream)
{
    internal Stream Stream { get; } = stream;
}

public class PdfWriter(Stream stream) : IDisposable
{
    internal Stream Stream { get; } = stream;

    /// <summary>
    /// Does nothing in this stub, so the stream stays open, unlike iText, where disposing the
    /// writer closes its stream.
    /// </summary>
    public void Dispose() { }
}

public class PdfDocument : IDisposable
{
    private readonly PdfWriter _writer;
    private readonly Dictionary<Sharp.PdfPage, PdfPage> _pages = new();
    private readonly List<(string Type, IEventHandler Handler)> _handlers = new();
    private bool _closed;

    public PdfDocument(PdfWriter writer) : this(new Sharp.PdfDocument(), writer) { }

    public PdfDocument(PdfReader reader) : this(Open(reader, PdfDocumentOpenMode.Import), null) { }

    public PdfDocument(PdfReader reader, PdfWriter writer) : this(Open(reader, PdfDocumentOpenMode.Modify), writer) { }

    private PdfDocument(Sharp.PdfDocument pdf, PdfWriter writer)
    {
        FontResolver.Init();
        Pdf = pdf;
        _writer = writer;
    }

    internal Sharp.PdfDocument Pdf { get; }

    // Set by a Document laid out on this PDF: lays out its pending elements as pages.
    internal Action Flush { get; set; }

    private static Sharp.PdfDocument Open(PdfReader reader, PdfDocumentOpenMode mode)
        => PdfSharp.Pdf.IO.PdfReader.Open(reader.Stream, mode);

    public int GetNumberOfPages()
    {
        Flush?.Invoke();
        return Pdf.PageCount;
    }

    public PdfPage GetPage(int pageNum)
    {
        Flush?.Invoke();
        var page = Pdf.Pages[pageNum - 1];
        if (!_pages.TryGetValue(page, out var result))
        {
            _pages[page] = result = new PdfPage(page);
        }

        return result;
    }

    public int GetPageNumber(PdfPage page) => Array.IndexOf(Pdf.Pages.Cast<Sharp.PdfPage>().ToArray(), page.Page) + 1;

    public PdfPage AddNewPage()
    {
        Flush?.Invoke();
        Pdf.AddPage();
        return GetPage(Pdf.PageCount);
    }

    public void AddEventHandler(string type, IEventHandler handler) => _handlers.Add((type, handler));

    public void CopyPagesTo(int pageFrom, int pageTo, PdfDocument toDocument)
    {
        for (var i = pageFrom; i <= pageTo; i++)
        {
            toDocument.Pdf.AddPage(Pdf.Pages[i - 1]);
        }
    }

    public void Close()
    {
        if (_closed)
        {
            return;
        }

        _closed = true;
        if (_writer == null)
        {
            return;
        }

        for (var i = 1; i <= GetNumberOfPages(); i++)
        {
            foreach (var h in _handlers.Where(h => h.Type == PdfDocumentEvent.END_PAGE))
            {
                h.Handler.HandleEvent(new PdfDocumentEvent(PdfDocumentEvent.END_PAGE, this, GetPage(i)));
            }
        }

        foreach (var page in _pages.Values)
        {
            page.EndDrawing();
        }

        // The false argument leaves the stream open after saving, unlike iText, whose Close by
        // default also closes the writer's stream.
        Pdf.Save(_writer.Stream, false);
    }

    public void Dispose() => Close();
}

public class PdfPage
{
    private XGraphics _graphics;

    internal PdfPage(Sharp.PdfPage page) => Page = page;

    internal Sharp.PdfPage Page { get; }

    public Rectangle GetPageSize()
    {
        var box = Page.MediaBox;
        return new Rectangle((float)box.X1, (float)box.Y1, (float)box.Width, (float)box.Height);
    }

    public Rectangle GetPageSizeWithRotation()
    {
        var size = GetPageSize();
        return GetRotation() % 180 == 0 ? size : new Rectangle(size.GetY(), size.GetX(), size.GetHeight(), size.GetWidth());
    }

    public int GetRotation() => (Page.Rotate % 360 + 360) % 360;

    // Content is always drawn in the page's unrotated space.
    public PdfPage SetIgnorePageRotationForContent(bool ignorePageRotationForContent) => this;

    public PdfStream NewContentStreamBefore() => new(this, true);

    /// <summary>
    /// Returns a new, empty object on every call, unlike iText, which returns the page's own
    /// resource dictionary.
    /// </summary>
    public PdfResources GetResources() => new();

    // Draws in PDF user space (origin at the lower left, y up); before = under the existing content.
    internal void Draw(bool before, Action<XGraphics> draw)
    {
        if (before)
        {
            EndDrawing();
        }

        var graphics = before ? Open(XGraphicsPdfPageOptions.Prepend) : _graphics ??= Open(XGraphicsPdfPageOptions.Append);
        var state = graphics.Save();
        draw(graphics);
        graphics.Restore(state);
        if (before)
        {
            graphics.Dispose();
        }
    }

    internal void EndDrawing()
    {
        _graphics?.Dispose();
        _graphics = null;
    }

    private XGraphics Open(XGraphicsPdfPageOptions options)
    {
        var graphics = XGraphics.FromPdfPage(Page, options);
        graphics.TranslateTransform(0, Page.MediaBox.Y2);
        graphics.ScaleTransform(1, -1);
        return graphics;
    }
}

public class PdfStream
{
    internal PdfStream(PdfPage page, bool before) => (Page, Before) = (page, before);

    internal PdfPage Page { get; }
    internal bool Before { get; }
}

public class PdfResources { }
