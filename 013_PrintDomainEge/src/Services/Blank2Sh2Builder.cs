/*
 * Fills sheet 2 of the second exam blank. Its header layout matches sheet 1: region and subject
 * codes at y 758, name letters at 759, the same x positions and the same adjustment for subject
 * 12. It has no linked-barcode row and prints the sheet digit '2' at 477,731. It then adds the QR
 * code, the text-less left barcode, the right barcode and the optional test panel, and returns the
 * PDF bytes.
 */
using System.Drawing;
using Shared.Domain.Contracts.Pdf;
using iText.Barcodes.Qrcode;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

internal class Blank2Sh2Builder : BlankBuilder, IBlank2Sh2Builder
{
    protected override PdfBarcodeSize LeftBarcodeSize { get; set; } = new() { Height = 30, Width = 138 };
    protected override Point LeftBarcodeLocation { get; set; } = new(60, 686);

    public Blank2Sh2Builder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {            
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {
        float heightFirstLine = 758;
        float heightSecondLine = 731;
            
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[0], 159 + 0, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[1], 159 + 15, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[0], 225 + 0, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[1], 225 + 16, heightFirstLine, 18);
        
        // Keeps the letters one point above the digits, the same 759 that sheet 1 uses.
        var heightTextLine = heightFirstLine + 1;
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[0], 294, heightTextLine, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[1], 310, heightTextLine, 14);
        var correctX = examInfo.Subject.SubjectCode == 12 ? 323 : 325;                
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[2], correctX, heightTextLine, 14);

        // Same position as the '1' on sheet 1, so the two sheets differ here only in this digit.
        PdfBuilder.AddLetter('2', 477, heightSecondLine, 18);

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
