/*
 * Fills the Blank2Sh2 registration area with region and subject codes, three subject-name letters
 * and a fixed sheet digit '2'. It then adds the QR code, both barcodes and the optional test panel
 * through BlankBuilder and returns the PDF bytes.
 */
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Shared.Domain.Contracts.Pdf;

namespace Print.Domain.Oge.Services;

internal class Blank2Sh2Builder : BlankBuilder, IBlank2Sh2Builder
{
    public Blank2Sh2Builder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {
        var firstRegistrationFieldsRow = 758;
        var linkedBarcodeValueRow = 731;
        var nameLinePosition = 759;
        
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[0], 158, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[1], 174, firstRegistrationFieldsRow, 18);

        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[0], 225, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[1], 241, firstRegistrationFieldsRow, 18);
        
        // The name letters need a SubjectName of at least three characters. Code 12 moves the
        // third letter from x 325 to 323.
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[0], 294, nameLinePosition, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[1], 310, nameLinePosition, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[2], examInfo.Subject.SubjectCode == 12 ? 323 : 325, nameLinePosition, 14);
        
        // Uses the same cell that Blank2Sh1Builder fills with '1'. No linked-barcode digits are
        // written on this sheet.
        PdfBuilder.AddLetter('2', 477, linkedBarcodeValueRow, 18);
        
        AddQr(kimBlank.Barcode, kimBlank.LinkedBarcode, examInfo);
        AddLeftBarcode(kimBlank.Barcode);
        AddRightBarcode(kimBlank.Barcode);
        if (includeTestInfo)
        {
            AddTestInfo(examInfo);
        }

        return PdfBuilder.ToByteArray();
    }
}
