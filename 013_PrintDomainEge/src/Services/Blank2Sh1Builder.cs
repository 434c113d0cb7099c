/*
 * Fills sheet 1 of the second exam blank. It writes the padded region and subject codes, the first
 * three letters of the subject name and the thirteen-character linked barcode digit by digit, then
 * the fixed sheet digit '1'. The QR code, barcodes and optional test panel follow, and the PDF
 * bytes are returned. The template is loaded through Load before Build is called.
 */
using System.Drawing;
using Shared.Domain.Contracts.Pdf;
using iText.Barcodes.Qrcode;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

internal class Blank2Sh1Builder : BlankBuilder, IBlank2Sh1Builder
{
    protected override PdfBarcodeSize LeftBarcodeSize { get; set; } = new() { Height = 30, Width = 138 };
    protected override Point LeftBarcodeLocation { get; set; } = new(60, 686);

    public Blank2Sh1Builder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {
        // Digits sit at y 758 and the linked-barcode row at y 731. The name letters use 759, one
        // point above the digits.
        var heightFirstLine = 766 - 8;
        var heightSecondLine = 739 - 8;
            
        float heightLetters = 758 + 1;
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[0], 159 + 0, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[1], 159 + 15, heightFirstLine, 18);
            
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[0], 225 + 0, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[1], 225 + 16, heightFirstLine, 18);
            
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[0], 294, heightLetters, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[1], 310, heightLetters, 14);
        // As in the other blanks, subject code 12 moves the third letter two points to the left,
        // to 323.
        var correctX = examInfo.Subject.SubjectCode == 12 ? 323 : 325;        
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[2], correctX, heightLetters, 14);
            
        // UiLinkedBarcode needs at least 13 characters. The digits fall into groups of 3, 3, 3 and
        // 4: offsets 0/16/32, 47/63/79, 94/110/126 and 142/157/173/189. Inside a group the step is
        // about 16, and the wider gaps between groups match the boxes on the form.
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[0], 220, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[1], 220 + 16, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[2], 220 + 32, heightSecondLine, 18);
            
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[3], 220 + 47, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[4], 220 + 63, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[5], 220 + 79, heightSecondLine, 18);
            
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[6], 220 + 94, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[7], 220 + 110, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[8], 220 + 126, heightSecondLine, 18);
            
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[9], 220 + 142, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[10], 220 + 157, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[11], 220 + 173, heightSecondLine, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[12], 220 + 189, heightSecondLine, 18);
            
        // The Sh2 builder prints '2' at this same position, and that digit is what tells the two
        // sheets apart in this cell.
        PdfBuilder.AddLetter('1', 477, heightSecondLine, 18);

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
