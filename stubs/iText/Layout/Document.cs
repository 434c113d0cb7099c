// Replaces part of iText 7 (iText.Layout.Document): block elements laid out on A4 pages by MigraDoc, rendered into the PDF.
using iText.Kernel.Pdf;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using MigraDoc.DocumentObjectModel;
using MigraDoc.Rendering;
using MdDocument = MigraDoc.DocumentObjectModel.Document;
using MdParagraph = MigraDoc.DocumentObjectModel.Paragraph;
using MdVertical = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment;

namespace iText.Layout;

public class Document
{
    private const float PageWidth = 595, PageHeight = 842, Margin = 36;
    private readonly PdfDocument _pdf;
    private MdDocument _pending;

    public Document(PdfDocument pdfDoc)
    {
        _pdf = pdfDoc;
        // Layout is deferred here: added elements collect in a MigraDoc document and are rendered
        // only when the PDF's pages are counted, read or added, or when it closes, unlike iText,
        // which places each element on its page as it is added.
        pdfDoc.Flush = Flush;
    }

    private Section Section
    {
        get
        {
            if (_pending == null)
            {
                _pending = new MdDocument();
                var setup = _pending.AddSection().PageSetup;
                (setup.PageWidth, setup.PageHeight) = (Unit.FromPoint(PageWidth), Unit.FromPoint(PageHeight));
                setup.TopMargin = setup.BottomMargin = setup.LeftMargin = setup.RightMargin = Unit.FromPoint(Margin);
            }

            return _pending.LastSection;
        }
    }

    public Document Add(IBlockElement element)
    {
        Emit((AbstractElement)element, Section.Elements, PageWidth - 2 * Margin, false);
        return this;
    }

    public Document Add(AreaBreak areaBreak)
    {
        Section.AddPageBreak();
        return this;
    }

    public void Close() => _pdf.Close();

    // Lays the elements added since the last call out on new pages at the end of the PDF.
    private void Flush()
    {
        if (_pending == null)
        {
            return;
        }

        var document = _pending;
        _pending = null;
        new PdfDocumentRenderer { Document = document, PdfDocument = _pdf.Pdf }.RenderDocument();
    }

    // MigraDoc holds no table in a cell: a one-column table, or any table in a cell, gives its cells' contents one below another.
    private static void Emit(AbstractElement element, DocumentElements target, double width, bool inCell)
    {
        if (element is Element.Paragraph paragraph)
        {
            // A paragraph's own SetMarginTop and SetMarginBottom are not used here, only a
            // table's, unlike iText, which spaces a paragraph by its margins.
            AddParagraph(paragraph, target);
            return;
        }

        var table = (Table)element;
        Space(target, table.MarginTop);
        // Such a table is written as its cells' contents only, so its borders and padding are not
        // drawn, unlike iText.
        if (table.Columns.Length == 1 || inCell)
        {
            foreach (var child in table.HeaderCells.Concat(table.Cells).SelectMany(c => c.Children))
            {
                Emit(child, target, width, inCell);
            }
        }
        else
        {
            AddTable(table, target, width * (table.WidthPercent ?? 100) / 100);
        }

        Space(target, table.MarginBottom);
    }

    private static void Space(DocumentElements target, float height)
    {
        if (height > 0)
        {
            var format = target.AddParagraph().Format;
            format.LineSpacingRule = LineSpacingRule.Exactly;
            format.LineSpacing = Unit.FromPoint(height);
        }
    }

    private static void AddParagraph(Element.Paragraph paragraph, DocumentElements target)
    {
        var p = target.AddParagraph();
        SetFont(p.Format.Font, paragraph);
        p.Format.Alignment = paragraph.Align switch
        {
            TextAlignment.CENTER => ParagraphAlignment.Center,
            TextAlignment.RIGHT => ParagraphAlignment.Right,
            TextAlignment.JUSTIFIED => ParagraphAlignment.Justify,
            _ => ParagraphAlignment.Left
        };
        foreach (var text in paragraph.Texts)
        {
            var formatted = p.AddFormattedText();
            SetFont(formatted.Font, text);
            var lines = text.Content.Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    formatted.AddLineBreak();
                }

                var parts = lines[i].Split('\t');
                for (var j = 0; j < parts.Length; j++)
                {
                    if (j > 0)
                    {
                        formatted.AddTab();
                    }

                    if (parts[j].Length > 0)
                    {
                        formatted.AddText(parts[j]);
                    }
                }
            }
        }
    }

    private static void SetFont(Font font, AbstractElement element)
    {
        font.Name = element.Font.Family;
        font.Size = Unit.FromPoint(element.FontSize);
        font.Bold = element.Bold;
        var c = element.Color.X;
        font.Color = new MigraDoc.DocumentObjectModel.Color((byte)c.R, (byte)c.G, (byte)c.B);
    }

    // Cells fill the rows left to right, skipping the places that earlier row spans hold; header rows repeat on each page.
    private static void AddTable(Table table, DocumentElements target, double width)
    {
        // The table's horizontal alignment is not used, so the table starts at the left margin,
        // unlike iText, which honours SetHorizontalAlignment for a table narrower than its area.
        var t = target.AddTable();
        t.LeftPadding = t.RightPadding = t.TopPadding = t.BottomPadding = Unit.FromPoint(2);
        var total = table.Columns.Sum();
        foreach (var column in table.Columns)
        {
            t.AddColumn(Unit.FromPoint(width * column / total));
        }

        var columns = table.Columns.Length;
        var taken = new List<bool[]>();
        var placed = new List<(int Row, int Column, Element.Cell Cell, bool Header)>();
        int row = 0, col = 0;
        void Place(Element.Cell cell, bool header)
        {
            while (true)
            {
                if (col >= columns)
                {
                    (row, col) = (row + 1, 0);
                }

                while (taken.Count <= row)
                {
                    taken.Add(new bool[columns]);
                }

                if (!taken[row][col])
                {
                    break;
                }

                col++;
            }

            var colspan = Math.Min(cell.Colspan, columns - col);
            for (var r = row; r < row + cell.Rowspan; r++)
            {
                while (taken.Count <= r)
                {
                    taken.Add(new bool[columns]);
                }

                for (var c = col; c < col + colspan; c++)
                {
                    taken[r][c] = true;
                }
            }

            placed.Add((row, col, cell, header));
            col += colspan;
        }

        table.HeaderCells.ForEach(c => Place(c, true));
        if (col > 0)
        {
            (row, col) = (row + 1, 0);
        }

        table.Cells.ForEach(c => Place(c, false));
        for (var r = 0; r < taken.Count; r++)
        {
            t.AddRow().HeadingFormat = placed.Any(p => p.Header && p.Row == r);
        }

        foreach (var (r, c, cell, _) in placed)
        {
            var mc = t.Rows[r].Cells[c];
            mc.MergeRight = Math.Min(cell.Colspan, columns - c) - 1;
            mc.MergeDown = cell.Rowspan - 1;
            mc.VerticalAlignment = cell.VAlign switch
            {
                Properties.VerticalAlignment.MIDDLE => MdVertical.Center,
                Properties.VerticalAlignment.BOTTOM => MdVertical.Bottom,
                _ => MdVertical.Top
            };
            SetBorder(mc.Borders.Top, cell.Borders[0]);
            SetBorder(mc.Borders.Right, cell.Borders[1]);
            SetBorder(mc.Borders.Bottom, cell.Borders[2]);
            SetBorder(mc.Borders.Left, cell.Borders[3]);
            foreach (var child in cell.Children)
            {
                Emit(child, mc.Elements, 0, true);
            }
        }
    }

    private static void SetBorder(MigraDoc.DocumentObjectModel.Border side, Borders.Border border)
    {
        side.Visible = border != null;
        if (border != null)
        {
            side.Width = Unit.FromPoint(border.Width);
        }
    }
}
