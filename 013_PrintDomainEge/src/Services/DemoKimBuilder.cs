/*
 * Assembles a demo exam-materials PDF for one subject from embedded data. Calls must run in the
 * order ReadKimMetadata, ConfigureKimStructure, Build. ReadKimMetadata stores the exam info and
 * the deserialized barcode metadata. ConfigureKimStructure turns that metadata into an ordered
 * list of blanks. Build renders each blank with the builder for its barcode type, adds the main
 * and check pages for most subject types, and merges everything into one document. State passes
 * between the steps through the protected fields, so an instance holds one exam at a time and each
 * call overwrites it.
 */
using iText.Kernel.Pdf;
using iText.Kernel.Utils;
using Kim.Common.Infrastructure.Enums;
using Kim.Entities.Packages;
using Kim.Extension;
using Kim.Serializer;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Scheduler.Core.Enums;

namespace Print.Domain.Ege.Services;

internal class DemoKimBuilder : IDemoKimBuilder
{
    /// <summary>
    /// Fallback for the Qr blank's UiLinkedBarcode when BarcodeC2 is null. An empty-string
    /// BarcodeC2 is not null, so it passes through as is.
    /// </summary>
    private const string EmptyEan = "0000000000000";
    private readonly IBlank1Builder _blank1Builder;
    private readonly IBlank2Sh1Builder _blank2Sh1Builder;
    private readonly IBlank2Sh2Builder _blank2Sh2Builder;
    private readonly IDemoBlankTemplateSource _blankTemplateSource;
    private readonly ICheckPageKimBuilder _checkPageKimBuilder;
    private readonly IDemoKimTemplateSource _kimTemplateSource;
    private readonly IMainPageKimBuilder _mainPageKimBuilder;
    private readonly IDemoKimMetadataReader _metadataReader;
    private readonly IBlankRegBuilder _regBuilder;

    /// <summary>
    /// Set by ReadKimMetadata and ConfigureKimStructure and read by Build. If Build runs before
    /// ConfigureKimStructure, KimStructure is null and Build fails.
    /// </summary>
    protected ExamInfo ExamInfo;
    protected BlankNumbers? KimMetadata;
    protected KimStructure KimStructure;

    public DemoKimBuilder(IBlankRegBuilder regBuilder, IBlank1Builder blank1Builder,
        IBlank2Sh1Builder blank2Sh1Builder, IBlank2Sh2Builder blank2Sh2Builder,
        IMainPageKimBuilder mainPageKimBuilder, ICheckPageKimBuilder checkPageKimBuilder,
        IDemoKimMetadataReader metadataReader, IDemoKimTemplateSource kimTemplateSource,
        IDemoBlankTemplateSource blankTemplateSource)
    {
        _regBuilder = regBuilder;
        _blank1Builder = blank1Builder;
        _blank2Sh1Builder = blank2Sh1Builder;
        _blank2Sh2Builder = blank2Sh2Builder;
        _mainPageKimBuilder = mainPageKimBuilder;
        _checkPageKimBuilder = checkPageKimBuilder;
        _metadataReader = metadataReader;
        _kimTemplateSource = kimTemplateSource;
        _blankTemplateSource = blankTemplateSource;
    }

    /// <summary>
    /// Loads the metadata bytes for the subject code and deserializes them into BlankNumbers. It
    /// returns the same instance so the calls can be chained.
    /// </summary>
    public async Task<IDemoKimBuilder> ReadKimMetadata(ExamInfo examInfo)
    {
        ExamInfo = examInfo;
        var xml = await _metadataReader.ReadMetadataStream(examInfo.Subject.SubjectCode);
        KimMetadata = Kim.Serializer.Serializer.XSerializer.Deserialize<BlankNumbers>(xml);
        return this;
    }

    public IDemoKimBuilder ConfigureKimStructure()
    {
        // Reached when ReadKimMetadata was never called or deserialization produced null.
        if (KimMetadata == null)
            throw new InvalidOperationException("Не удалось загрузить метаданные демо КИМа.");

        // Never changes, so every GetXorResult call below receives 0.
        var order = 0;
        // Order 1 becomes the copy number that the main page prints. BarcodeR doubles as BrNumber
        // on the result.
        KimStructure = new KimStructure
        {
            KimNumber = KimMetadata.KimNumber,
            BrBlankType = BlankBarcodeType.Code128,
            BrNumber = KimMetadata.BarcodeR,
            Order = 1
        };

        // Each blank is added only when its barcode is non-empty. The order of these checks
        // (Code128, Code128A, Qr, Qr2) sets the page order in Build.
        if (!string.IsNullOrEmpty(KimMetadata.BarcodeR))
            KimStructure.Blanks.Add(new KimBlank
            {
                Barcode = KimMetadata.BarcodeR,
                LinkedBarcode = StreamExtension.GetXorResult(order, KimMetadata.BarcodeR),
                BlankType = BlankBarcodeType.Code128
            });

        if (!string.IsNullOrEmpty(KimMetadata.BarcodeAB))
            KimStructure.Blanks.Add(new KimBlank
            {
                Barcode = KimMetadata.BarcodeAB,
                LinkedBarcode = StreamExtension.GetXorResult(order, KimMetadata.BarcodeAB),
                BlankType = BlankBarcodeType.Code128A
            });

        if (!string.IsNullOrEmpty(KimMetadata.BarcodeC))
            KimStructure.Blanks.Add(new KimBlank
            {
                Barcode = KimMetadata.BarcodeC,
                BlankType = BlankBarcodeType.Qr,
                LinkedBarcode = StreamExtension.GetXorResult(order, KimMetadata.BarcodeC),
                UiLinkedBarcode = KimMetadata.BarcodeC2 ?? EmptyEan
            });

        // This blank links straight to BarcodeC rather than to a computed value, which pairs it
        // with the Qr blank above.
        if (!string.IsNullOrEmpty(KimMetadata.BarcodeC2))
            KimStructure.Blanks.Add(new KimBlank
            {
                Barcode = KimMetadata.BarcodeC2,
                LinkedBarcode = KimMetadata.BarcodeC,
                BlankType = BlankBarcodeType.Qr2
            });

        return this;
    }

    /// <summary>
    /// Writes into an in-memory PDF and appends each part's pages through the merger in sequence.
    /// </summary>
    public KimPdf Build()
    {
        using var ms = new MemoryStream();
        var writer = new PdfWriter(ms);
        using var pdf = new PdfDocument(writer);
        var merger = new PdfMerger(pdf);

        KimStructure.Blanks.ForEach(b =>
        {
            // The template is chosen by subject code and blank type. Every blank builder here gets
            // true, where KimBuilder passes false.
            var template = _blankTemplateSource.GetTemplate(ExamInfo.Subject.SubjectCode, b.BlankType);
            // A blank type outside the four cases leaves this null, and Merge then throws.
            byte[] pdfN = null;
            switch (b.BlankType)
            {
                case BlankBarcodeType.Code128:
                    pdfN = _regBuilder.Load(template).Build(ExamInfo, b, true);
                    break;
                case BlankBarcodeType.Code128A:
                    pdfN = _blank1Builder.Load(template).Build(ExamInfo, b, true);
                    break;
                case BlankBarcodeType.Qr:
                    pdfN = _blank2Sh1Builder.Load(template).Build(ExamInfo, b, true);
                    break;
                case BlankBarcodeType.Qr2:
                    pdfN = _blank2Sh2Builder.Load(template).Build(ExamInfo, b, true);
                    break;
            }

            Merge(merger, pdfN);
        });

        // Commercial and Exotic subjects get only their blanks, without main or check pages.
        if (ExamInfo.Subject.SubjectType != SubjectType.Commercial &&
            ExamInfo.Subject.SubjectType != SubjectType.Exotic)
        {
            var kimTemplate = _kimTemplateSource.GetTemplate(ExamInfo.Subject.SubjectCode);
            var kimPdf = _mainPageKimBuilder.Build(KimStructure.Order, KimStructure.KimNumber, kimTemplate);
            Merge(merger, kimPdf);
            var kimCheckTemplate = _kimTemplateSource.GetCheckTemplate();
            var kimCheckPdf = _checkPageKimBuilder.Build(KimStructure.Order, KimStructure.KimNumber, KimStructure.BrNumber, kimCheckTemplate);
            Merge(merger, kimCheckPdf);
        }

        // The count is read before Close. The later ms.ToArray still works because MemoryStream
        // allows ToArray after the stream is closed.
        var pages = pdf.GetNumberOfPages();
        pdf.Close();
        return new KimPdf
        {
            BrNumber = KimStructure.BrNumber,
                KimNumber = KimStructure.KimNumber,
                BrBlankType = KimStructure.BrBlankType,
                PageCount = pages,
                Pdf = ms.ToArray()
        };
    }

    /// <summary>
    /// Rejects a missing part, then copies all of its pages, 1 through N, onto the end of the
    /// merged document.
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
