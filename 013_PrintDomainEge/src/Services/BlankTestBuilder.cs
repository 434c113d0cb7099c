/*
 * Builds the test blank. It has no letter fields: only the QR code, the left barcode with its
 * text, the right barcode, and a line giving the three-digit computer number plus the auditorium
 * when one is set. The includeTestInfo flag is not used here.
 */
using System.Drawing;
using Shared.Domain.Contracts.Pdf;
using iText.Barcodes.Qrcode;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

internal class BlankTestBuilder : BlankBuilder, IBlankTestBuilder
{
    /// <summary>
    /// These getter-only overrides return a fresh point on each read. They move the left barcode
    /// and the QR code lower than the base defaults.
    /// </summary>
    protected override Point LeftBarcodeLocation => new(53, 665);
    protected override Point QrLocation => new(25, 717);
    protected override Point RightBarcodeLocation { get; set; } = new(550, 815);

    public BlankTestBuilder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {
        AddQr(kimBlank.Barcode, kimBlank.LinkedBarcode, examInfo);
        AddLeftBarcode(kimBlank.Barcode);
        // For example, computer 7 in auditorium 12 prints "007 № ауд.: 0012". With auditorium 0
        // only "007" is printed.
        var auditorium = examInfo.AuditoriumCode != 0 ? $" № ауд.: {examInfo.AuditoriumCode:0000}" : string.Empty;
        AddRightBarcode(kimBlank.Barcode);
        PdfBuilder.AddText($"{examInfo.ComputerNumber:000}{auditorium}", 317, 706, false, 12);
        return PdfBuilder.ToByteArray();
    }
}
