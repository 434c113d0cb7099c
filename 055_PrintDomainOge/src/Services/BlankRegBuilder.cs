/*
 * Writes the registration fields of the БР blank onto the loaded template: region, station and
 * subject codes, three subject-name letters and the exam date. It then adds the QR code, barcodes
 * and optional test panel from BlankBuilder and returns the PDF bytes. The layout matches
 * Blank1Builder.
 */
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Shared.Domain.Contracts.Pdf;

namespace Print.Domain.Oge.Services;

internal class BlankRegBuilder : BlankBuilder, IBlankRegBuilder
{
    public BlankRegBuilder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false) // Неопознанные бланки - БР
    {
        // Регистрационные поля бланка
        var firstRegistrationFieldsRow = 748;
        var secondRegistrationFieldsRow = 692;
        var nameLinePosition = 693;

        // Formatted once as six characters, day, month and two-digit year, then drawn one
        // character per cell.
        var date = $"{examInfo.ExamDate:ddMMyy}";

        // Zero-padded to two digits, so region 7 prints as '0' and '7'.
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[0], 133, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[1], 149, firstRegistrationFieldsRow, 18);

        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[0], 384, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[1], 399, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[2], 415, firstRegistrationFieldsRow, 18);
        // The fourth station digit sits at x 431, one point right of Blank1Builder's 430. For
        // example, StationCode 42 prints "0042".
        PdfBuilder.AddLetter($"{examInfo.StationCode:0000}"[3], 431, firstRegistrationFieldsRow, 18);

        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[0], 210, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[1], 225, secondRegistrationFieldsRow, 18);
        
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[0], 249, nameLinePosition, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[1], 265, nameLinePosition, 14);
        // Requires at least three characters in SubjectName. Code 12 shifts the third letter left
        // by two points.
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[2], examInfo.Subject.SubjectCode == 12 ? 278 : 280, nameLinePosition, 14);
        
        // The larger gaps, 304 to 319 then 341, split day, month and year into visible pairs.
        PdfBuilder.AddLetter(date[0], 304, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[1], 319, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[2], 341, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[3], 357, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[4], 378, secondRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter(date[5], 393, secondRegistrationFieldsRow, 18);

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
