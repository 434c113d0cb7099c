/*
 * Writes the registration fields of one blank onto the PDF already loaded into the base class's
 * PdfBuilder, one character per printed cell. It then adds the QR code, both barcodes and, on
 * request, the test panel from BlankBuilder, and returns the finished bytes.
 */
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Shared.Domain.Contracts.Pdf;

namespace Print.Domain.Oge.Services;

internal class Blank1Builder : BlankBuilder, IBlank1Builder
{
    public Blank1Builder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {
        // Регистрационные поля бланка
        var firstRegistrationFieldsRow = 748;
        // The "00" format pads to two digits. For example, RegionCode 7 gives "07", drawn as '0'
        // at x 133 and '7' at x 149. A three-digit code would lose its last digit.
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[0], 133, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[1], 149, firstRegistrationFieldsRow, 18);

        // Padded to four digits, so StationCode 42 prints as "0042" across four cells about 15
        // points apart.
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[0], 384, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[1], 399, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[2], 415, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[3], 430, firstRegistrationFieldsRow, 18);
        
        var secondRegistrationFieldsRow = 692;
        var nameLinePosition = 693;
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[0], 210, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[1], 225, secondRegistrationFieldsRow, 18);
        
        // Only the first three letters of the upper-cased name are drawn, so SubjectName needs at
        // least three characters or the indexing throws.
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[0], 249, nameLinePosition, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[1], 265, nameLinePosition, 14);
        // Subject code 12 moves the third letter two points left, to x 278 instead of 280.
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[2], examInfo.Subject.SubjectCode == 12 ? 278 : 280, nameLinePosition, 14);
        
        var date = $"{examInfo.ExamDate:ddMMyy}";
        // The characters run day, month, then two-digit year. Digits within a pair are 15 to 16
        // points apart, and the gaps between groups are 22 and 21 points.
        PdfBuilder.AddLetter(date[0], 304, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[1], 319, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[2], 341, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[3], 357, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[4], 378, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[5], 393, secondRegistrationFieldsRow, 18);

        // Decorations are added after the text and before ToByteArray, so they all end up in the
        // returned bytes.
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
