/*
 * Builds a demo exam booklet PDF for one subject from embedded metadata and templates, through a
 * fluent sequence that must run in order. ReadKimMetadata stores the exam info and the
 * deserialized barcode metadata. ConfigureKimStructure turns that metadata into a KimStructure
 * with one blank entry for each barcode present. Build renders each blank with its builder, then
 * adds the main and check pages depending on subject type. The three protected fields carry state
 * between these calls, so one instance holds a single demo at a time, and every rendered part is
 * appended page by page into one in-memory PDF.
 */
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Kim.Serializer;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Reports;
using Print.Domain.Shared.Services;
using Scheduler.Core.Enums;
using iText.Kernel.Utils;

namespace Print.Domain.Oge.Services;

internal class DemoKimBuilder : IDemoKimBuilder
{
    /// <summary>
    /// Used as the Blank2Sh1 entry's UiLinkedBarcode when the metadata has no BarcodeC2.
    /// </summary>
    private const string EmtpyEan = "0000000000000";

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
    /// These three fields are filled by ReadKimMetadata and ConfigureKimStructure and read by
    /// Build; calling Build first finds KimStructure null.
    /// </summary>
    protected ExamInfo ExamInfo;
    protected BlankNumbers KimMetadata;
    protected KimStructure KimStructure;

    public DemoKimBuilder(
        IBlankRegBuilder regBuilder,
        IBlank1Builder blank1Builder,
        IBlank2Sh1Builder blank2Sh1Builder,
        IBlank2Sh2Builder blank2Sh2Builder,
        IMainPageKimBuilder mainPageKimBuilder,
        ICheckPageKimBuilder checkPageKimBuilder,
        IDemoKimMetadataReader metadataReader,
        IDemoKimTemplateSource kimTemplateSource,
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
    /// Deserializes the XML metadata for the subject code into BlankNumbers and returns this so
    /// ConfigureKimStructure can be chained.
    /// </summary>
    public async Task<IDemoKimBuilder> ReadKimMetadata(ExamInfo examInfo)
    {
        ExamInfo = examInfo;
        KimMetadata = Kim.Serializer.Serializer.XSerializer.Deserialize<BlankNumbers>(await _metadataReader
            .ReadMetadataStream(examInfo.Subject.SubjectCode));

        return this;
    }

    public IDemoKimBuilder ConfigureKimStructure()
    {
        // Guards against ConfigureKimStructure being called before ReadKimMetadata, or after a
        // deserialization that yielded null.
        if (KimMetadata == null)
            throw new InvalidOperationException("Не удалось загрузить метаданные демо КИМа.");

        // Never incremented, so every XOR-linked barcode below is computed with order 0.
        var order = 0;

        // The demo always produces a single copy, so Order is fixed at 1.
        KimStructure = new KimStructure
        {
            Order = 1,
            KimNumber = KimMetadata.KimNumber,
        };

        // Regular sets and Set4BlankRegAndCheck report the registration barcode as BrNumber; every
        // other set type reports the AB barcode, or an empty string when it is missing.
        if (ExamInfo.Subject.BlankSetType is BlankSetType.SetRegular or BlankSetType.Set4BlankRegAndCheck)
        {
            KimStructure.BrBlankType = BlankBarcodeType.BlankReg;
            KimStructure.BrNumber = KimMetadata.BarcodeR;
        }
        else
        {
            KimStructure.BrBlankType = BlankBarcodeType.BlankAB;
            KimStructure.BrNumber = KimMetadata.BarcodeAB ?? string.Empty;
        }

        // Blanks are added only for barcodes that are present, in the order Reg, AB, Sh1, Sh2, and
        // Build renders pages in this list order.
        if (!string.IsNullOrEmpty(KimMetadata.BarcodeR))
            KimStructure.Blanks.Add(new KimBlank
            {
                Barcode = KimMetadata.BarcodeR,
                LinkedBarcode = StreamExtension.GetXorResult(order, KimMetadata.BarcodeR),
                BlankType = BlankBarcodeType.BlankReg
            });

        if (!string.IsNullOrEmpty(KimMetadata.BarcodeAB))
            KimStructure.Blanks.Add(new KimBlank
            {
                Barcode = KimMetadata.BarcodeAB,
                LinkedBarcode = StreamExtension.GetXorResult(order, KimMetadata.BarcodeAB),
                BlankType = BlankBarcodeType.BlankAB
            });

        // The Sh1 entry points forward to the Sh2 barcode through UiLinkedBarcode, falling back to
        // EmtpyEan when BarcodeC2 is absent.
        if (!string.IsNullOrEmpty(KimMetadata.BarcodeC))
            KimStructure.Blanks.Add(new KimBlank
            {
                Barcode = KimMetadata.BarcodeC,
                BlankType = BlankBarcodeType.Blank2Sh1,
                LinkedBarcode = StreamExtension.GetXorResult(order, KimMetadata.BarcodeC),
                UiLinkedBarcode = KimMetadata.BarcodeC2 ?? EmtpyEan
            });

        // The Sh2 entry links back to the raw BarcodeC value instead of an XOR result.
        if (!string.IsNullOrEmpty(KimMetadata.BarcodeC2))
            KimStructure.Blanks.Add(new KimBlank
            {
                Barcode = KimMetadata.BarcodeC2,
                LinkedBarcode = KimMetadata.BarcodeC,
                BlankType = BlankBarcodeType.Blank2Sh2
            });


        return this;
    }

    /// <summary>
    /// Renders blanks, then the main page, then the check page. Computer subjects get neither extra
    /// page, History gets only the check page, and all others get both. Every blank builder
    /// receives true as its last argument, while KimBuilder passes false.
    /// </summary>
    public KimPdf Build()
    {
        using (var stream = new MemoryStream())
        using (var pdf = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfWriter(stream)))
        {
            var merger = new PdfMerger(pdf);

            KimStructure.Blanks.ForEach(b =>
            {
                var templateBytes = _blankTemplateSource.GetTemplate(ExamInfo.Subject.SubjectCode, b.BlankType);
                // Stays null for any blank type not handled below, which makes Merge throw.
                byte[] blankTemplate = null;
                switch (b.BlankType)
                {
                    case BlankBarcodeType.BlankReg:
                        blankTemplate = _regBuilder.Load(templateBytes).Build(ExamInfo, b, true);
                        break;
                    case BlankBarcodeType.BlankAB:
                        blankTemplate = _blank1Builder.Load(templateBytes).Build(ExamInfo, b, true);
                        break;
                    case BlankBarcodeType.Blank2Sh1:
                        blankTemplate = _blank2Sh1Builder.Load(templateBytes).Build(ExamInfo, b, true);
                        break;
                    case BlankBarcodeType.Blank2Sh2:
                        blankTemplate = _blank2Sh2Builder.Load(templateBytes).Build(ExamInfo, b, true);
                        break;
                }

                Merge(merger, blankTemplate);
            });

            if (ExamInfo.Subject.SubjectType != SubjectType.Computer && ExamInfo.Subject.SubjectType != SubjectType.History)
            {
                var kimTemplate = _kimTemplateSource.GetTemplate(ExamInfo.Subject.SubjectCode);
                var kimPage = _mainPageKimBuilder.Build(KimStructure.Order, KimStructure.KimNumber, kimTemplate);
                Merge(merger, kimPage);
            }

            if (ExamInfo.Subject.SubjectType != SubjectType.Computer)
            {
                var checkTemplate = _kimTemplateSource.GetCheckTemplate();

                var checkPage = _checkPageKimBuilder.Build(KimStructure.Order, KimStructure.KimNumber,
                    KimStructure.BrNumber, checkTemplate);
                Merge(merger, checkPage);
            }

            // Pages are counted before Close; Close finishes writing the PDF into the stream, and
            // ToArray still works on the closed MemoryStream.
            var numberOfPages = pdf.GetNumberOfPages();
            pdf.Close();

            // Unlike KimBuilder, only the page count and bytes are set here.
            return new KimPdf
            {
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
