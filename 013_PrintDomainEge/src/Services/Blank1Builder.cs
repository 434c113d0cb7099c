/*
 * Fills the first exam blank. The region and subject codes are written as two-digit strings, one
 * character at a time, followed by the first three letters of the upper-cased subject name. It
 * then adds the QR code, the left barcode without its text, the right barcode and, if requested,
 * the test-info panel, and returns the PDF bytes. Build draws onto whatever PdfBuilder currently
 * holds, so the template is loaded through Load beforehand.
 */
using System.Drawing;
using Shared.Domain.Contracts.Pdf;
using iText.Barcodes.Qrcode;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

internal class Blank1Builder : BlankBuilder, IBlank1Builder
{
    /// <summary>
    /// These replace the base defaults (21 high at 53,676) with a taller barcode placed slightly
    /// higher and further right.
    /// </summary>
    protected override PdfBarcodeSize LeftBarcodeSize { get; set; } = new() { Height = 30, Width = 138 };
    protected override Point LeftBarcodeLocation { get; set; } = new(60, 686);

    public Blank1Builder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {
        var heightFirstLine = 750.00f - 1;
        var heightSecondLine = 750;
            
        // The ":00" format pads the code, so region 7 becomes "07" and its digits land at x 141
        // and 156. A code of 100 or more gives three characters, and only the first two are
        // printed.
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[0], 141 + 0, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[1], 141 + 15, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[0], 189 + 0, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[1], 189 + 15, heightFirstLine, 18);
            
        // The subject name must have at least three characters, or the indexing throws.
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[0], 239, heightSecondLine, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[1], 239 + 16, heightSecondLine, 14);
    
        // For subject code 12 the third letter is drawn two points further left, at 268 instead of
        // 270.
        var correctX = examInfo.Subject.SubjectCode == 12 ? 239 + 29 : 239 + 31;        
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[2], correctX, heightSecondLine, 14);

        AddQr(kimBlank.Barcode, kimBlank.LinkedBarcode, examInfo);
        AddLeftBarcode(kimBlank.Barcode, true);
        AddRightBarcode(kimBlank.Barcode);
        if (includeTestInfo)
        {
            AddTestInfo(examInfo);
        }
            
        return PdfBuilder.ToByteArray();
    }
}
