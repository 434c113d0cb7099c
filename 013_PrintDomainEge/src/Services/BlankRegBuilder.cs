/*
 * Fills the registration blank. It writes the two-digit region code and the four-digit station
 * code on the first line, the subject code and the exam date as six digits on the second, and the
 * first three letters of the subject name slightly above. Then come the QR code, the left barcode
 * with its text, the right barcode and the optional test panel, and the PDF bytes are returned.
 */
using Shared.Domain.Contracts.Pdf;
using iText.Barcodes.Qrcode;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

internal class BlankRegBuilder : BlankBuilder, IBlankRegBuilder
{

    public BlankRegBuilder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {

        float heightFirstLine = 741;
        float heightSecondLine = 684;
        // The name letters use 685, one point above the digit row at 684.
        float heightThirdLine = 685;
            
        // Day, month and two-digit year give exactly six digits, and they are placed one by one
        // below.
        var date = $"{examInfo.ExamDate:ddMMyy}";
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[0], 133 + 0, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[1], 133 + 16, heightFirstLine, 18);
            
        // ":0000" pads the code, so station 45 becomes "0045" and fills all four boxes.
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[0], 384 + 0, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[1], 384 + 15, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[2], 384 + 31, heightFirstLine, 18);
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[3], 384 + 47, heightFirstLine, 18);
            
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[0], 228, heightSecondLine, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[1], 243, heightSecondLine, 18);
            
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[0], 274, heightThirdLine, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[1], 274 + 16, heightThirdLine, 14);
        // For subject code 12 the third letter sits two points further left, at 303 instead of
        // 305.
        var correctX = examInfo.Subject.SubjectCode == 12 ? 303 : 305 ;
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[2], correctX, heightThirdLine, 14);
            
        // The date digits go in pairs at 336/352, 373/389 and 410/426. Within a pair the step is
        // 16; the larger jumps skip the separators on the form.
        PdfBuilder.AddLetter(date[0], 336, heightSecondLine, 18);
        PdfBuilder.AddLetter(date[1], 336 + 16, heightSecondLine, 18);
        PdfBuilder.AddLetter(date[2], 373 + 0, heightSecondLine, 18);
        PdfBuilder.AddLetter(date[3], 373 + 16, heightSecondLine, 18);
        PdfBuilder.AddLetter(date[4], 373 + 37, heightSecondLine, 18);
        PdfBuilder.AddLetter(date[5], 373 + 53, heightSecondLine, 18);

        AddQr(kimBlank.Barcode, kimBlank.LinkedBarcode, examInfo);
        // Unlike the other blanks, this one passes false, so the left barcode prints its text.
        AddLeftBarcode(kimBlank.Barcode, false);
        AddRightBarcode(kimBlank.Barcode);
        if (includeTestInfo)
        {
            AddTestInfo(examInfo);
        }
        return PdfBuilder.ToByteArray();

    }
}
