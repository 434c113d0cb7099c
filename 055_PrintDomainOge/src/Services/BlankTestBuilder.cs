/*
 * Builds the test blank. It adds no registration fields, only the QR code, both barcodes and the
 * computer number, with the QR code and left barcode at positions of their own.
 */
using System.Drawing;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Shared.Domain.Contracts.Pdf;

namespace Print.Domain.Oge.Services;

internal class BlankTestBuilder : BlankBuilder, IBlankTestBuilder
{
    /// <summary>
    /// Getter-only overrides return fixed points, so values assigned through the base setters never
    /// reach AddQr or AddLeftBarcode.
    /// </summary>
    protected override Point LeftBarcodeLocation => new(64, 670);
    protected override Point RightBarcodeLocation { get; set; } = new(550, 815);
    protected override Point QrLocation => new(25, 717);

    public BlankTestBuilder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    /// <summary>
    /// includeTestInfo is ignored here, and no test panel is drawn.
    /// </summary>
    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {
        AddQr(kimBlank.Barcode, kimBlank.LinkedBarcode, examInfo);
        AddLeftBarcode(kimBlank.Barcode);
        AddRightBarcode(kimBlank.Barcode);
        // ComputerNumber is padded to three digits, for example 5 becomes "005", and drawn at size
        // 12.
        PdfBuilder.AddText($"{examInfo.ComputerNumber:000}", 317, 706, false, 12);

        return PdfBuilder.ToByteArray();
    }
}
