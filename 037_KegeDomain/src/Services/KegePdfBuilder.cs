/*
 * Builds a PDF cover sheet for a set of exam answer packages, keyed by file path, and returns it
 * as bytes. GenerateCoverDoc fixes the order: it starts the document through the base builder,
 * sets a footer with the generation time, writes the title page, forces a page break, writes the
 * answers protocol and then numbers the pages. AddTitlePage loads the shared _pdfFont that the
 * protocol tables reuse, so it has to run before AddAnswersPage. Single-column outer tables hold
 * nested per-package, per-auditorium and signature tables.
 */
using Kege.Application.Contracts.Models.Export.CoverDocs;
using Kege.Domain.Shared.Services;
using Microsoft.Extensions.Logging;
using Shared.Domain.Pdf;
using iText.Kernel.Font;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Layout.Borders;

namespace Kege.Domain.Services;

/// <summary>
/// The injected logger is used only to record a failure while numbering pages.
/// </summary>
internal class KegePdfBuilder(ILogger<KegePdfBuilder> logger) 
    : PdfBuilder, IKegePdfBuilder
{
    /// <summary>
    /// Null until AddTitlePage assigns it. AddAnswersPage and AuditoriumInfoTable read it, so
    /// calling them first would pass a null font.
    /// </summary>
    private PdfFont? _pdfFont;
    private PdfFont? _signFont;

    public byte[] GenerateCoverDoc(Dictionary<string, KegePackage> collection)
    {
        Create();

        // Uses the local clock at the moment of generation and appears in the footer.
        var orderDate = $"Отчет сформирован: {DateTime.Now:dd.MM.yyyy HH:mm:ss}";
        AddFooter(orderDate);

        AddTitlePage(collection);
        // Starts the protocol on its own page, so the title page never shares a page with it.
        _document.Add(new AreaBreak());

        AddAnswersPage(collection);

        try
        {
            // An empty paragraph is added before numbering. Any exception here or in
            // AddPageNumbers is only logged, so the caller still gets a PDF, just without page
            // numbers.
            _document.Add(new Paragraph(string.Empty));
            AddPageNumbers();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Ошибка при нумерации страниц PDF. Отчет будет сформирован без номеров. Текст ошибки: {Message}", ex.Message);
        }

        return ToByteArray();
    }
    
    private void AddTitlePage(Dictionary<string, KegePackage> collection)
    {
        // Grouping by the header fields and taking the first key means only one package's region,
        // station, subject and date are printed, even if packages differ. With an empty
        // collection, First throws InvalidOperationException and no document is produced.
        var packageData = collection.Values
            .GroupBy(p => new { p.RegionCode, p.RegionName, p.StationCode, p.SubjectCode, p.SubjectName, p.ExamDate })
            .First().Key;

        var fontProgram = iText.IO.Font.FontProgramFactory.CreateFont(LoadFont("arial"));
        // Identity-H is a Unicode CID encoding, which lets the Cyrillic labels render with the
        // loaded font.
        _pdfFont = PdfFontFactory.CreateFont(fontProgram, "Identity-H");

        var tTitle = new Table(new[] { UnitValue.CreatePercentValue(100) })
            .SetMarginTop(20)
            .SetWidth(UnitValue.CreatePercentValue(100))
            .SetBorder(Border.NO_BORDER)
            .SetFont(_pdfFont)
            .UseAllAvailableWidth()
            .SetFontSize(10);

        // Each header cell fills one full-width row of the single-column table.
        tTitle.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph("Сопроводительный бланк").SetFontSize(14).SetBold().SetTextAlignment(TextAlignment.CENTER)));
        tTitle.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph("к флеш-накопителю с ответами участников экзамена").SetFontSize(14).SetBold().SetTextAlignment(TextAlignment.CENTER)));
        tTitle.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph($"по предмету {packageData.SubjectName}").SetFontSize(14).SetBold().SetTextAlignment(TextAlignment.CENTER)));
        tTitle.AddHeaderCell(EmptyCell());

        tTitle.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph($"Регион: {packageData.RegionCode} - {packageData.RegionName}")));
        tTitle.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph($"ППЭ: {packageData.StationCode:0000}")));
        tTitle.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph($"Дата экзамена: {packageData.ExamDate:dd.MM.yyyy}")));
        // Counts distinct auditorium codes across packages. For example, packages in auditoriums
        // 101, 101 and 102 give 2.
        tTitle.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph($"Аудиторий: {collection.Values.Select(p => p.Auditorium).GroupBy(w => w.AuditoriumCode).Count()}")));
        // Sums WorkCount per package without deduplication, so two packages from the same
        // auditorium both add to the total.
        tTitle.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph($"Общее количество работ участников: {collection.Values.Select(p => p.Auditorium).Sum(a => a.WorkCount)}")));

        // A borderless empty cell acts as a blank spacer row before the package table.
        tTitle.AddCell(new Cell().SetBorder(Border.NO_BORDER));
        tTitle.AddCell(new Cell().SetBorder(Border.NO_BORDER).Add(PackageInfoTable(collection)));
        tTitle.AddCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph("С протоколом индивидуальных записей ответов участников экзамена ознакомлены:")));
        tTitle.AddCell(new Cell().SetBorder(Border.NO_BORDER).Add(SignTable()));

        _document.Add(tTitle);
    }


    private void AddAnswersPage(Dictionary<string, KegePackage> collection)
    {
        var packages = collection.Values.ToList();
        // The date comes from whichever package the dictionary yields first. Other packages' dates
        // are not compared, and an empty collection throws here.
        var examDate = packages.First().ExamDate;

        var table = new Table(new[] { UnitValue.CreatePercentValue(100) })
            .SetFont(_pdfFont)
            .SetBorder(Border.NO_BORDER)
            .SetWidth(UnitValue.CreatePercentValue(100))
            .SetMarginTop(20);

        table.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph("Протокол индивидуальных записей ответов участников экзамена").SetBold()));
        table.AddHeaderCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph($"Дата экзамена: {examDate:dd.MM.yyyy}")));
        table.AddHeaderCell(EmptyCell());

        // Packages are listed by subject code. Each one gets its own subject heading and
        // auditorium table.
        foreach (var package in packages.OrderBy(p => p.SubjectCode))
        {
            // Keep-together asks the layout to move the whole subject block to the next page
            // rather than splitting it.
            var subjTable = new Table(new[] { UnitValue.CreatePercentValue(100) })
                .SetFont(_pdfFont)
                .SetWidth(UnitValue.CreatePercentValue(100))
                .SetKeepTogether(true);

            subjTable.AddCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph($"Предмет: {package.SubjectCode:00} - {package.SubjectName}")));

            var auditorium = package.Auditorium;
            var auditoriumTable = AuditoriumInfoTable(auditorium, package.SubjectCode);
            // Inner tables are allowed to break across pages, so a long answer list can still
            // split inside the kept-together block.
            auditoriumTable.SetKeepTogether(false);

            subjTable.AddCell(new Cell().SetBorder(Border.NO_BORDER).Add(auditoriumTable));
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER).Add(subjTable));
        }


        _document.Add(table);
    }


    private Table AuditoriumInfoTable(KegeAuditorium auditorium, int subjectCode)
    {
        // Six columns, one for each header label below. The widths are relative percentages.
        var tableColumns = UnitValue.CreatePercentArray(new float[] { 5, 10, 30, 10, 20, 10 });

        var table = new Table(tableColumns)
            .SetFont(_pdfFont)
            .SetBorder(Border.NO_BORDER)
            .SetKeepTogether(false);

        // Spans all six columns, so the auditorium heading sits above the column labels.
        table.AddHeaderCell(new Cell(1, 6).SetBorder(Border.NO_BORDER).Add(new Paragraph($"Аудитория: {auditorium.AuditoriumCode:0000}")));
        table.AddHeaderCell(new Cell().SetFontSize(9).Add(new Paragraph("№").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().SetFontSize(9).Add(new Paragraph("№ компьютера").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().SetFontSize(9).Add(new Paragraph("Имя файла ответов участника").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().SetFontSize(9).Add(new Paragraph("Сохранено ответов").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().SetFontSize(9).Add(new Paragraph("Контрольная сумма").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().SetFontSize(9).Add(new Paragraph("Размер файла (КБ)").SetTextAlignment(TextAlignment.CENTER)));

        // ComputerNumber is a string, so ordering is textual. For example, "10" sorts before "2".
        var sortedAnswers = auditorium.Answers.OrderBy(a => a.ComputerNumber).ToList();
        foreach (var answer in sortedAnswers)
        {
            // Gives the 1-based rank in the sorted list. For example, the third answer after
            // sorting shows 3.
            var position = sortedAnswers.IndexOf(answer) + 1;
            table.AddCell(new Cell().SetVerticalAlignment(VerticalAlignment.TOP).Add(new Paragraph($"{position}").SetTextAlignment(TextAlignment.CENTER)));
            table.AddCell(new Cell().SetVerticalAlignment(VerticalAlignment.TOP).Add(new Paragraph(answer.ComputerNumber ?? "").SetTextAlignment(TextAlignment.CENTER)));
            // Only the last path segment is shown. A null result prints as an empty cell.
            table.AddCell(new Cell().SetVerticalAlignment(VerticalAlignment.TOP).Add(new Paragraph(Path.GetFileName(answer.FileName) ?? "").SetTextAlignment(TextAlignment.CENTER)));
            table.AddCell(new Cell().Add(new Paragraph($"{answer.AnswerCount}").SetTextAlignment(TextAlignment.CENTER)));
            table.AddCell(new Cell().Add(new Paragraph(answer.CheckSum ?? "").SetTextAlignment(TextAlignment.CENTER)));
            // The value is printed as stored, with no conversion to the unit named in the header.
            table.AddCell(new Cell().Add(new Paragraph($"{answer.Size}").SetTextAlignment(TextAlignment.CENTER)));
        }

        return table;

    }

    private float? SizeToMB(long? length)
    {
        return length / (float)1024 / (float)1024;
    }

    protected virtual int GetRequiredAnswersCount(int subjectCode)
    {
        if (subjectCode == 34)
            return 4;

        return 5;
    }
    /// <summary>
    /// A borderless filler cell used for spacing in the title and signature tables.
    /// </summary>
    private Cell EmptyCell()
    {
        return new Cell().SetBorder(Border.NO_BORDER);
    }
    private Table PackageInfoTable(Dictionary<string, KegePackage> collection)
    {
        // Five columns matching the header labels. The second, wider one holds the package file
        // name.
        var flashTable = UnitValue.CreatePercentArray(new float[] { 10, 45, 15, 15, 15 });

        var table = new Table(flashTable)
            .SetWidth(UnitValue.CreatePercentValue(100))
            .SetMarginTop(10)
            .SetMarginBottom(15)
            .SetFontSize(10);

        table.AddHeaderCell(new Cell().Add(new Paragraph("Код предмета").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().Add(new Paragraph("Пакет").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().Add(new Paragraph("№ аудитории").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().Add(new Paragraph("Распределено участников").SetTextAlignment(TextAlignment.CENTER)));
        table.AddHeaderCell(new Cell().Add(new Paragraph("Сохранено работ участников").SetTextAlignment(TextAlignment.CENTER)));

        foreach (var package in collection.OrderBy(p => p.Value.SubjectCode))
        {
            // A package without an auditorium aborts the whole document with
            // ArgumentNullException.
            var auditorium = package.Value.Auditorium ?? throw new ArgumentNullException("package.Value.Auditoriums");
            // With rows at 1, the row-span cells below occupy a single row each.
            var rows = 1;

            table.AddCell(new Cell(rows, 1).Add(new Paragraph($"{package.Value.SubjectCode}").SetTextAlignment(TextAlignment.CENTER)));
            // The dictionary key is treated as a path, and only its file name is shown as the
            // package.
            table.AddCell(new Cell(rows, 1).Add(new Paragraph(Path.GetFileName(package.Key)).SetTextAlignment(TextAlignment.CENTER)));
            table.AddCell(new Cell().Add(new Paragraph($"{auditorium.AuditoriumCode:0000}").SetTextAlignment(TextAlignment.CENTER)));
            table.AddCell(new Cell().Add(new Paragraph($"{auditorium.ParticipantCount}").SetTextAlignment(TextAlignment.CENTER)));
            table.AddCell(new Cell().Add(new Paragraph($"{auditorium.WorkCount}").SetTextAlignment(TextAlignment.CENTER)));
        }

        return table;
    }

    private Table SignTable()
    {
        // Four columns: position, signature space, a narrow column for the slash, and name space.
        var widths = UnitValue.CreatePercentArray(new float[] { 35, 24, 1, 40 });

        var signTable = new Table(widths)
            .SetWidth(UnitValue.CreatePercentValue(100))
            .SetMarginTop(10)
            .SetBorder(Border.NO_BORDER)
            .SetFontSize(10);

        AddSignRow(signTable, "Руководитель ППЭ");
        AddSignRow(signTable, "Член ГЭК");
        AddSignRow(signTable, "Технический специалист");

        return signTable;
    }

    /// <summary>
    /// Adds eight cells to the four-column table, which makes two rows. The first row holds the
    /// position label, a blank signature area, "/" and a blank name area. The second row places
    /// small captions under the signature and name areas.
    /// </summary>
    private void AddSignRow(Table table, string position)
    {
        var subscribe = new Text("(подпись)");
        var nameSubscribe = new Text("(Фамилия И.О.)");

        table.AddCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph(position)));
        table.AddCell(EmptyCell());
        table.AddCell(new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph("/")));
        table.AddCell(EmptyCell());
        table.AddCell(EmptyCell());
        // The thin top border draws the line to sign on, with the 6-point caption underneath it.
        table.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetBorderTop(new SolidBorder(0.5f)).SetVerticalAlignment(VerticalAlignment.TOP).SetHorizontalAlignment(HorizontalAlignment.CENTER).Add(new Paragraph(subscribe).SetFontSize(6)));
        table.AddCell(EmptyCell());
        table.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetBorderTop(new SolidBorder(0.5f)).SetVerticalAlignment(VerticalAlignment.TOP).SetHorizontalAlignment(HorizontalAlignment.CENTER).Add(new Paragraph(nameSubscribe).SetFontSize(6)));
    }
}
