/*
 * Builds a PDF cover document for a set of voice-answer packages and returns it as a byte array.
 * GenerateCoverDoc drives the steps on the base PdfBuilder's shared _document: it creates the
 * document, adds a footer, a title page, a page break, the answers protocol and then page numbers.
 * The title page loads the font into _pdfFont, and the answers page and its auditorium tables
 * reuse it, so the title page must be built first. Each package contributes one row to the
 * title-page summary and one subject block to the protocol.
 */
using Microsoft.Extensions.Logging;
using Shared.Domain.Pdf;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Services;
using iText.IO.Font;
using iText.Kernel.Font;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Kernel.Pdf;
using iText.Kernel.Events;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Extgstate;
using iText.Layout.Borders;
using System.IO;

namespace Voice.Domain.Services
{
    /// <summary>
    /// Produces the cover document from packages keyed by a path-like string. The key's file-name
    /// part is shown in the summary table. All layout goes into the document inherited from
    /// PdfBuilder.
    /// </summary>
    internal class VoicePdfBuilder(ILogger<VoicePdfBuilder> logger) : PdfBuilder, IVoicePdfBuilder
    {
        private readonly ILogger<VoicePdfBuilder> _logger = logger;
        /// <summary>
        /// Set only in AddTitlePage. AddAnswersPage and AuditoriumInfoTable read it, so they depend
        /// on AddTitlePage having run first in the same build.
        /// </summary>
        private PdfFont? _pdfFont;
        private PdfFont? _signFont;

        /// <summary>
        /// Expects a non-empty collection, because both page builders call First() on its values
        /// and would throw InvalidOperationException on an empty dictionary.
        /// </summary>
        public byte[] GenerateCoverDoc(Dictionary<string, VoicePackage> collection)
        {
            // Create must come before any use of _document, since every later step adds to it.
            Create();

            // Uses the local machine time at the moment of generation, so each call stamps its own
            // time.
            var reportDate = $"Отчет сформирован: {DateTime.Now:dd.MM.yyyy HH:mm:ss}";
            AddFooter(reportDate);

            AddTitlePage(collection);

            _document.Add(new AreaBreak());

            AddAnswersPage(collection);

            // Page numbering is kept apart from the rest: if it throws, the error is logged and
            // the document is still returned, just without numbers.
            try
            {
                // Добавляем пробел перед нумерацией
                _document.Add(new Paragraph(string.Empty));
                // Добавляем нумерацию страниц
                AddPageNumbers();
            }
            catch (Exception ex)
            {
                // Swallowing the exception here means a numbering failure never stops the report;
                // only the log shows it.
                _logger.LogError(ex, "Ошибка при нумерации страниц PDF. Отчет будет сформирован без номеров. Текст ошибки: {Message}", ex.Message);
            }

            return ToByteArray();
        }
        private void AddTitlePage(Dictionary<string, VoicePackage> collection)
        {
            // Groups by region, station and exam date and keeps the first group's key. In effect
            // the header comes from the first package's values, and any package with different
            // values is not reflected here.
            var header = collection.Values
                .GroupBy(p => new { p.RegionCode, p.RegionName, p.StationCode, p.ExamDate })
                .First()
                .Key;

            // Identity-H creates a Unicode font, which is what lets the Cyrillic labels in this
            // document render with the loaded Arial font.
            var regularFont = LoadFont("arial");
            var bytes = FontProgramFactory.CreateFont(regularFont);
            _pdfFont = PdfFontFactory.CreateFont(bytes, "Identity-H");

            // A single full-width column holds the whole title page. The bold titles and package
            // details are header cells, which iText repeats at the top of each page the table
            // continues onto.
            var table = new Table(new[] { UnitValue.CreatePercentValue(100) })
                .SetMarginTop(20)
                .SetWidth(UnitValue.CreatePercentValue(100))
                .SetBorder(Border.NO_BORDER)
                .SetFont(_pdfFont)
                .UseAllAvailableWidth()
                .SetFontSize(10);

            // Добавляем основной заголовок
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .SetTextAlignment(TextAlignment.CENTER)
                .Add(new Paragraph("Сопроводительный бланк")
                    .SetFontSize(14)
                    .SetBold()
                    .SetTextAlignment(TextAlignment.CENTER)));
            // Each title line is its own header cell, so the three lines stack vertically as
            // separate rows.
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .SetTextAlignment(TextAlignment.CENTER)
                .Add(new Paragraph("к флеш-накопителю с ответами участников экзамена")
                    .SetFontSize(14)
                    .SetBold()
                    .SetTextAlignment(TextAlignment.CENTER)));
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .SetTextAlignment(TextAlignment.CENTER)
                .Add(new Paragraph("по устному иностранному языку")
                    .SetFontSize(14)
                    .SetBold()
                    .SetTextAlignment(TextAlignment.CENTER)));

            // Добавляем пустую строку
            table.AddHeaderCell(EmptyCell());

            // Добавляем информацию о пакете
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .Add(new Paragraph($"Регион: {header.RegionCode} - {header.RegionName}")));
            // For a numeric station code the 0000 format pads to four digits, for example 12
            // prints as 0012.
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .Add(new Paragraph($"ППЭ: {header.StationCode:0000}")));
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .Add(new Paragraph($"Дата экзамена: {header.ExamDate: dd.MM.yyyy}")));
            // Counts distinct auditorium codes across all packages. For example, two packages that
            // share auditorium 0101 plus one package in 0102 give 2.
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .Add(new Paragraph($"Аудиторий: {collection.Values.Select(p => p.Auditorium).GroupBy(w => w.AuditoriumCode).Count()}")));
            // Sums WorkCount over the auditorium of every package, so packages in the same
            // auditorium each add their own count.
            table.AddHeaderCell(new Cell()
                 .SetBorder(Border.NO_BORDER)
                .Add(new Paragraph($"Общее количество работ участников: {collection.Values.Select(p => p.Auditorium).Sum(a => a.WorkCount)}")));

            // Создаем ячейку для информации о пакете
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER));
            // The summary table and the signature block are body cells of the single-column table,
            // placed after the header rows.
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER)
                .Add(PackageInfoTable(collection)));
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER)
                .Add(new Paragraph("С протоколом индивидуальных записей ответов участников экзамена ознакомлены:")));
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER)
                .Add(SignTable()));
          
            _document.Add(table);
        }

        /// <summary>
        /// Renders the protocol with one block per package, ordered by subject code. The exam date
        /// shown is taken from the first package in dictionary order, not from the sorted order.
        /// </summary>
        private void AddAnswersPage(Dictionary<string, VoicePackage> collection)
        {
            var sortedPackages = collection.Values.ToList();
            var examDate = sortedPackages.First().ExamDate;

            // Создаем таблицу для основного листа
            var table = new Table(new[] { UnitValue.CreatePercentValue(100f) })
                .SetFont(_pdfFont)
                .SetBorder(Border.NO_BORDER)
                .SetWidth(UnitValue.CreatePercentValue(100f))
                .SetMarginTop(20);

            // The bold title, the date and a blank row are header cells, so they repeat if the
            // protocol spans several pages.
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .Add(new Paragraph("Протокол индивидуальных записей ответов участников экзамена")
                    .SetBold()));
            table.AddHeaderCell(new Cell()
                .SetBorder(Border.NO_BORDER)
                .Add(new Paragraph($"Дата экзамена: {examDate:dd.MM.yyyy}")));
            table.AddHeaderCell(EmptyCell());

            // Each subject block is a nested table with keep-together set, so iText tries to start
            // the whole block on a fresh page rather than split it.
            foreach (var package in sortedPackages.OrderBy(p => p.SubjectCode))
            {
                // Создаем таблицу для одного предмета
                var subjectTable = new Table([UnitValue.CreatePercentValue(100f)])
                    .SetFont(_pdfFont)
                    .SetWidth(UnitValue.CreatePercentValue(100f))
                    .SetKeepTogether(true);

                // Добавляем информацию о предмете в его таблицу
                subjectTable.AddCell(new Cell()
                    .SetBorder(Border.NO_BORDER)
                    .Add(new Paragraph($"Предмет: {package.SubjectCode:00} - {package.SubjectName}")));

                // Добавляем информацию об аудиториях в таблицу предмета
                var auditorium = package.Auditorium;
                // The inner auditorium table is allowed to split, so a long answer list can still
                // break across pages inside the subject block.
                var auditoriumTable = AuditoriumInfoTable(auditorium, package.SubjectCode);
                auditoriumTable.SetKeepTogether(false);

                subjectTable.AddCell(new Cell()
                    .SetBorder(Border.NO_BORDER)
                    .Add(auditoriumTable));

                // Добавляем таблицу предмета в основную таблицу
                table.AddCell(new Cell()
                    .SetBorder(Border.NO_BORDER)
                    .Add(subjectTable));
            }

            _document.Add(table);
        }

        /// <summary>
        /// Lays out seven columns: sequence number, computer, answer number, file name, size, start
        /// time and duration. Each computer/KIM group takes requiredAnswers rows; its first two
        /// cells span all of them, and each loop pass fills the remaining five columns of one row.
        /// </summary>
        private Table AuditoriumInfoTable(VoiceAuditorium auditorium, int subjectCode)
        {
            // The first header cell spans all seven columns to show the auditorium code above the
            // column titles.
            var t = new Table(UnitValue.CreatePercentArray([5, 13, 12, 26, 16, 16, 17]))
                .SetFont(_pdfFont)
                .SetBorder(Border.NO_BORDER)
                .SetKeepTogether(false);

            // Добавляем заголовки таблицы
            t.AddHeaderCell(new Cell(1, 7)
                .SetBorder(Border.NO_BORDER)
                .Add(new Paragraph($"Аудитория: {auditorium.AuditoriumCode:0000}")));
            t.AddHeaderCell(new Cell().SetFontSize(9)
                .Add(new Paragraph("№").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell().SetFontSize(9)
                .Add(new Paragraph("№ компьютера").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell().SetFontSize(9)
                .Add(new Paragraph("№ ответа на задание").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell().SetFontSize(9)
               .Add(new Paragraph("Имя файла").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell().SetFontSize(9)
               .Add(new Paragraph("Размер файла (МБ)").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell().SetFontSize(9)
               .Add(new Paragraph("Время начала записи").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell().SetFontSize(9)
                .Add(new Paragraph("Длительность записи (мин:сек)").SetTextAlignment(TextAlignment.CENTER)));

            // Группируем записи по компьютерам, сохраняя информацию о кодах
            var answersByComputer = auditorium.Answers
                .GroupBy(a => new { a.ComputerNumber, a.KimNumber })
                .OrderBy(g => g.Key.ComputerNumber)
                .ToList();
            foreach (var computerAnswers in answersByComputer)
            {
                // Определяем количество необходимых ответов в зависимости от предмета
                int requiredAnswers = GetRequiredAnswersCount(subjectCode);

                // Gives the 1-based position of the group in the ordered list. The first computer
                // gets 1, the second 2, and so on.
                var i = answersByComputer.IndexOf(computerAnswers) + 1;
                // Добавляем порядковый номер в первый столбец
                t.AddCell(new Cell(requiredAnswers, 1)
                    .SetVerticalAlignment(VerticalAlignment.TOP)
                    .Add(new Paragraph($"{i}")
                     .SetTextAlignment(TextAlignment.CENTER)));

                // Добавляем номер компьютера во второй столбец
                t.AddCell(new Cell(requiredAnswers, 1)
                    .SetVerticalAlignment(VerticalAlignment.TOP)
                    .Add(new Paragraph(computerAnswers.Key.ComputerNumber ?? "")
                        .SetTextAlignment(TextAlignment.CENTER)));

                // Looks for answers with Order 0 to requiredAnswers-1. For subject 34 that is 0 to
                // 3, so an answer with Order 4 or higher is never shown. For other subjects the
                // range is 0 to 4.
                for (int number = 0; number < requiredAnswers; number++)
                {
                    // If several answers share one Order, only the first is printed.
                    var answer = computerAnswers
                        .FirstOrDefault(a => a.Order == (number));
                    // Missing answers, or those flagged IsMissing, still get a row, so every group
                    // keeps exactly requiredAnswers rows and the row spans stay aligned.
                    if (answer != null && !answer.IsMissing)
                    {
                        // Добавляем номер ответа
                        t.AddCell(new Cell()
                            .Add(new Paragraph($"{answer.Order}")
                                .SetTextAlignment(TextAlignment.CENTER)));
                        // Добавляем имя файла и размер
                        t.AddCell(new Cell()
                           .Add(new Paragraph(Path.GetFileName(answer.FileName) ?? "")
                               .SetTextAlignment(TextAlignment.CENTER)));
                        // Bytes are turned into megabytes with two decimals. For example, 3145728
                        // bytes prints as 3.00, and a null length prints as an empty string.
                        t.AddCell(new Cell()
                            .Add(new Paragraph($"{SizeToMB(answer.Length):N2}").SetTextAlignment(TextAlignment.CENTER)));
                        // Добавляем время начала и длительность
                        t.AddCell(new Cell()
                            .Add(new Paragraph($"{answer.StartTime:HH:mm:ss}").SetTextAlignment(TextAlignment.CENTER)));
                        // mm\:ss shows only the minutes and seconds parts, so a 1:02:05 duration
                        // prints as 02:05. A null duration leaves the cell empty.
                        t.AddCell(new Cell()
                            .Add(new Paragraph(answer.Duration.HasValue ? answer.Duration.Value.ToString(@"mm\:ss") : string.Empty)
                                .SetTextAlignment(TextAlignment.CENTER)));
                    }
                    else
                    {
                        // Добавляем номер ответа
                        t.AddCell(new Cell()
                            .Add(new Paragraph($"{number}").SetTextAlignment(TextAlignment.CENTER)));
                        // These four empty cells fill the file name, size, start time and duration
                        // columns, keeping the row at seven columns.
                        t.AddCell(new Cell());
                        t.AddCell(new Cell());
                        t.AddCell(new Cell());
                        t.AddCell(new Cell());
                    }
                }
            }


            return t;
        }

        /// <summary>
        /// Divides by 1024 twice. Null input stays null so the caller can print nothing.
        /// </summary>
        private float? SizeToMB(long? length)
        {
            return length != null ? length.Value / 1024f / 1024f : null;
        }

        /// <summary>
        /// Virtual so a derived builder can change how many answer rows each subject gets. Subject
        /// 34 gets 4 rows, every other subject gets 5.
        /// </summary>
        protected virtual int GetRequiredAnswersCount(int subjectCode)
        {
            if (subjectCode == 34)
                return 4;  // Для предмета 34 нужно 4 ответа
            else
                return 5;
        }

        // Вспомогательная функция для создания пустой ячейки
        private Cell EmptyCell()
        {
            // Used as a borderless spacer cell in the title page and the signature rows.
            return new Cell()
                .SetBorder(Border.NO_BORDER);
        }

        /// <summary>
        /// Builds the title-page summary with one row per package, ordered by subject code, and
        /// five cells per row matching the five header columns.
        /// </summary>
        private Table PackageInfoTable(Dictionary<string, VoicePackage> collection)
        {
            var t = new Table(UnitValue.CreatePercentArray(new[] { 10f, 45f, 15f, 15f, 15f }))
                .SetWidth(UnitValue.CreatePercentValue(100))
                .SetMarginTop(10)
                .SetMarginBottom(15)
                .SetFontSize(10);

            t.AddHeaderCell(new Cell()
                .Add(new Paragraph("Код предмета").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell()
                .Add(new Paragraph("Пакет").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell()
                .Add(new Paragraph("№ аудитории").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell()
                .Add(new Paragraph("Распределено участников").SetTextAlignment(TextAlignment.CENTER)));
            t.AddHeaderCell(new Cell()
                .Add(new Paragraph("Сохранено работ участников").SetTextAlignment(TextAlignment.CENTER)));

            foreach (var package in collection.OrderBy(p => p.Value.SubjectCode))
            {
                // A package without an auditorium stops the whole build with ArgumentNullException
                // rather than producing a short row.
                var auditorium = package.Value.Auditorium ?? throw new ArgumentNullException("package.Value.Auditoriums");
                // Always 1, so each package occupies exactly one row.
                var rowSpan = 1;

                t.AddCell(new Cell(rowSpan, 1)
                    .Add(new Paragraph($"{package.Value.SubjectCode}")
                    .SetTextAlignment(TextAlignment.CENTER)));
                // Only the file-name part of the dictionary key is printed, so a key such as
                // a/b/pkg.zip shows pkg.zip.
                t.AddCell(new Cell(rowSpan, 1)
                    .Add(new Paragraph($"{Path.GetFileName(package.Key)}")
                        .SetTextAlignment(TextAlignment.CENTER)));
                t.AddCell(new Cell()
                    .Add(new Paragraph($"{auditorium.AuditoriumCode:0000}")
                    .SetTextAlignment(TextAlignment.CENTER)));
                t.AddCell(new Cell()
                    .Add(new Paragraph($"{auditorium.ParticipantCount}")
                    .SetTextAlignment(TextAlignment.CENTER)));
                t.AddCell(new Cell()
                    .Add(new Paragraph($"{auditorium.WorkCount}")
                    .SetTextAlignment(TextAlignment.CENTER)));
            }

            return t;
        }
        /// <summary>
        /// Four columns: title, signature, a narrow separator and name. Each AddSignRow call fills
        /// two rows, so the three calls give six rows.
        /// </summary>
        private Table SignTable()
        {
            var t = new Table(UnitValue.CreatePercentArray(new float[] { 35, 24, 1, 40 }))
                .SetWidth(UnitValue.CreatePercentValue(100))
                .SetMarginTop(10)
                .SetBorder(Border.NO_BORDER)
                .SetFontSize(10);
            AddSignRow(t, "Руководитель ППЭ");
            
            AddSignRow(t, "Член ГЭК");
            
            AddSignRow(t, "Технический специалист");

            return t;
        }
        /// <summary>
        /// Adds eight cells, which make two table rows. The first row holds the position, a blank
        /// signature space, a slash and a blank name space. The second row puts small captions
        /// under the signature and name columns, and their top borders draw the lines to sign on.
        /// </summary>
        private void AddSignRow(Table table, string position)
        {
            var f = new Text("(подпись)");
            var d = new Text("(Фамилия И.О.)");
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER)
             .Add(new Paragraph(position)));
            table.AddCell(EmptyCell());
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER)
             .Add(new Paragraph("/")));
            table.AddCell(EmptyCell());
            table.AddCell(EmptyCell());
            // The top border of this cell is the signature line, with the caption sitting just
            // under it in the second column.
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetBorderTop(new SolidBorder(0.5f))
                .SetVerticalAlignment(VerticalAlignment.TOP)
                .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .Add(new Paragraph(f).SetFontSize(6)));
            table.AddCell(EmptyCell());
            // This cell sits under the name column, so its top border is the line for the surname
            // and initials.
            table.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetBorderTop(new SolidBorder(0.5f))
                .SetVerticalAlignment(VerticalAlignment.TOP)
                .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .Add(new Paragraph(d).SetFontSize(6)));
        }
    }
}
