/*
 * Turns a prepared KimStructure into one PDF. Each blank is rendered from the template it carries,
 * using the builder matching its barcode type. The optional main page and check page follow, and
 * every part's pages are merged in sequence into an in-memory document. The result records the KIM
 * and registration numbers, the barcode type, the final page count and the PDF bytes.
 */
using iText.Kernel.Pdf;
using iText.Kernel.Utils;
using Kim.Common.Infrastructure.Enums;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

internal class KimBuilder : IKimBuilder
{
    private readonly IBlank1Builder _blank1Builder;
    private readonly IBlank2Sh1Builder _blank2Sh1Builder;
    private readonly IBlank2Sh2Builder _blank2Sh2Builder;
    private readonly ICheckPageKimBuilder _checkPageKimBuilder;
    private readonly IMainPageKimBuilder _mainPageKimBuilder;
    private readonly IBlankRegBuilder _regBuilder;

    public KimBuilder(IBlankRegBuilder regBuilder,
        IBlank1Builder blank1Builder, IBlank2Sh1Builder blank2Sh1Builder, IBlank2Sh2Builder blank2Sh2Builder,
        IMainPageKimBuilder mainPageKimBuilder, ICheckPageKimBuilder checkPageKimBuilder)
    {
        _regBuilder = regBuilder;
        _blank1Builder = blank1Builder;
        _blank2Sh1Builder = blank2Sh1Builder;
        _blank2Sh2Builder = blank2Sh2Builder;
        _mainPageKimBuilder = mainPageKimBuilder;
        _checkPageKimBuilder = checkPageKimBuilder;
    }

    /// <summary>
    /// Unlike the demo builder, this needs no prior setup calls. Everything comes from the
    /// arguments, and every blank builder receives false.
    /// </summary>
    public KimPdf Build(KimStructure kimStructure, ExamInfo examInfo)
    {
        using var ms = new MemoryStream();
        var writer = new PdfWriter(ms);
        using var pdf = new PdfDocument(writer);
        var merger = new PdfMerger(pdf);

        kimStructure.Blanks.ForEach(b =>
        {
            var template = b.Template;
            byte[] pdfN = null;
            // A blank type outside these four cases leaves pdfN null, and Merge throws.
            switch (b.BlankType)
            {
                case BlankBarcodeType.Code128:
                    pdfN = _regBuilder.Load(template).Build(examInfo, b, false);
                    break;
                case BlankBarcodeType.Code128A:
                    pdfN = _blank1Builder.Load(template).Build(examInfo, b, false);
                    break;
                case BlankBarcodeType.Qr:
                    pdfN = _blank2Sh1Builder.Load(template).Build(examInfo, b, false);
                    break;
                case BlankBarcodeType.Qr2:
                    pdfN = _blank2Sh2Builder.Load(template).Build(examInfo, b, false);
                    break;
            }
            Merge(merger, pdfN);
        });

        // The main and check pages are each added only when the structure supplies their template,
        // so either can be left out.
        if (kimStructure.KimPage != null)
        {
            var template = kimStructure.KimPage;
            var pdfN = _mainPageKimBuilder.Build(kimStructure.Order, kimStructure.KimNumber, template);
            Merge(merger, pdfN);
        }

        if (kimStructure.CheckPage != null)
        {
            var template = kimStructure.CheckPage;
            var pdfN = _checkPageKimBuilder.Build(kimStructure.Order, kimStructure.KimNumber, kimStructure.BrNumber, template);
            Merge(merger, pdfN);
        }

        // The count is taken before Close. ms.ToArray still works once the closed document has
        // closed the stream.
        var pages = pdf.GetNumberOfPages();
        pdf.Close();
        return new KimPdf
        {
            KimNumber = kimStructure.KimNumber,
                BrNumber = kimStructure.BrNumber,
                BrBlankType = kimStructure.BrBlankType,
                PageCount = pages,
                Pdf = ms.ToArray()
        };
    }

    /// <summary>
    /// Rejects a missing part and appends all of its pages to the merged document.
    /// </summary>
    private void Merge(PdfMerger merger, byte[] pdf)
    {
        if (pdf == null)
            throw new InvalidOperationException("Не удалось сформировать pdf");

        using var pdfMs = new MemoryStream(pdf);
        using var pdfDoc = new PdfDocument(new PdfReader(pdfMs));

        merger.Merge(pdfDoc, 1, pdfDoc.GetNumberOfPages());
    }
}
