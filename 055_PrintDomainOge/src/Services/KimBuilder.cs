/*
 * Assembles one booklet PDF from a prepared KimStructure whose blank, main page and check page
 * templates are already attached. Each blank is rendered by the builder matching its type, and the
 * main and check pages are stamped by their page builders. All parts are merged page by page into
 * one in-memory PDF, which is returned with the booklet's identifying numbers and page count.
 */
using Kim.Common.Infrastructure.Enums;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Reports;
using Print.Domain.Shared.Services;
using iText.Kernel.Utils;

namespace Print.Domain.Oge.Services;

internal class KimBuilder : IKimBuilder
{
    private readonly IBlankRegBuilder _regBuilder;
    private readonly IBlank1Builder _blank1Builder;
    private readonly IBlank2Sh1Builder _blank2Sh1Builder;
    private readonly IBlank2Sh2Builder _blank2Sh2Builder;
    private readonly IMainPageKimBuilder _mainPageKimBuilder;
    private readonly ICheckPageKimBuilder _checkPageKimBuilder;

    public KimBuilder(
        IBlankRegBuilder regBuilder,
        IBlank1Builder blank1Builder,
        IBlank2Sh1Builder blank2Sh1Builder,
        IBlank2Sh2Builder blank2Sh2Builder,
        IMainPageKimBuilder mainPageKimBuilder,
        ICheckPageKimBuilder checkPageKimBuilder)
    {
        _regBuilder = regBuilder;
        _blank1Builder = blank1Builder;
        _blank2Sh1Builder = blank2Sh1Builder;
        _blank2Sh2Builder = blank2Sh2Builder;
        _mainPageKimBuilder = mainPageKimBuilder;
        _checkPageKimBuilder = checkPageKimBuilder;
    }

    /// <summary>
    /// Templates come from the structure itself: each blank's Template, plus KimPage and CheckPage.
    /// A null KimPage or CheckPage simply leaves that page out. Pages follow the Blanks list order,
    /// then the main page, then the check page. Every blank builder receives false as its last
    /// argument, while DemoKimBuilder passes true.
    /// </summary>
    public KimPdf Build(KimStructure kimStructure, ExamInfo examInfo)
    {
        using (var stream = new MemoryStream())
        using (var pdf = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfWriter(stream)))
        {
            var merger = new PdfMerger(pdf);

            kimStructure.Blanks.ForEach(b =>
            {
                var templateBytes = b.Template;
                // Stays null for any blank type not handled below, which makes Merge throw.
                byte[] blankTemplate = null;
                switch (b.BlankType)
                {
                    case BlankBarcodeType.BlankReg:
                        blankTemplate = _regBuilder.Load(templateBytes).Build(examInfo, b, false);
                        break;
                    case BlankBarcodeType.BlankAB:
                        blankTemplate = _blank1Builder.Load(templateBytes).Build(examInfo, b, false);
                        break;
                    case BlankBarcodeType.Blank2Sh1:
                        blankTemplate = _blank2Sh1Builder.Load(templateBytes).Build(examInfo, b, false);
                        break;
                    case BlankBarcodeType.Blank2Sh2:
                        blankTemplate = _blank2Sh2Builder.Load(templateBytes).Build(examInfo, b, false);
                        break;
                }

                Merge(merger, blankTemplate);
            });

            if (kimStructure.KimPage != null)
            {
                var kimTemplate = kimStructure.KimPage;
                var kimPage = _mainPageKimBuilder.Build(kimStructure.Order, kimStructure.KimNumber, kimTemplate);
                Merge(merger, kimPage);
            }

            if (kimStructure.CheckPage != null)
            {
                var checkPage = _checkPageKimBuilder.Build(kimStructure.Order, kimStructure.KimNumber,
                    kimStructure.BrNumber,
                    kimStructure.CheckPage);
                Merge(merger, checkPage);
            }

            // Pages are counted before Close; Close finishes writing the PDF into the stream, and
            // ToArray still works on the closed MemoryStream.
            var numberOfPages = pdf.GetNumberOfPages();
            pdf.Close();

            // KimNumber, BrNumber and BrBlankType are copied from the structure so callers can
            // identify the booklet without it.
            return new KimPdf
            {
                KimNumber = kimStructure.KimNumber,
                BrNumber = kimStructure.BrNumber,
                BrBlankType = kimStructure.BrBlankType,
                PageCount = numberOfPages,
                Pdf = stream.ToArray()
            };
        }
    }

    /// <summary>
    /// Throws when a builder returned null, otherwise copies every page from 1 to the last page of
    /// the given PDF into the merger's target document.
    /// </summary>
    private void Merge(PdfMerger merger, byte[] pdf)
    {
        if (pdf == null)
            throw new InvalidOperationException("Не удалось сформировать pdf");

        using (var streamPdf = new MemoryStream(pdf))
        using (var pdfDocument = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfReader(streamPdf)))
        {
            merger.Merge(pdfDocument, 1, pdfDocument.GetNumberOfPages());
        }
    }
}
