/*
 * Fills the Blank2Sh1 registration area: region and subject codes, three subject-name letters and
 * thirteen characters of the UI linked barcode. It then adds a fixed sheet digit '1' and the
 * shared QR code, barcodes and optional test panel from BlankBuilder before returning the PDF
 * bytes.
 */
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Shared.Domain.Contracts.Pdf;

namespace Print.Domain.Oge.Services;

internal class Blank2Sh1Builder : BlankBuilder, IBlank2Sh1Builder
{
    public Blank2Sh1Builder(IPdfBuilder pdfBuilder) : base(pdfBuilder)
    {
    }

    public override byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false)
    {
        // Регистрационные поля бланка
        var firstRegistrationFieldsRow = 758;
        var linkedBarcodeValueRow = 731;
        // The name letters sit one point above the code row of 758.
        var nameLinePosition = 759;
        
        // Region and subject codes share one row. For example, region 7 and subject 3 print as
        // "07" and "03".
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[0], 158, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.RegionCode:00}"[1], 174, firstRegistrationFieldsRow, 18);

        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[0], 225, firstRegistrationFieldsRow, 18);
        PdfBuilder.AddLetter($"{examInfo.Subject.SubjectCode:00}"[1], 241, firstRegistrationFieldsRow, 18);

        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[0], 294, nameLinePosition, 14);
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[1], 310, nameLinePosition, 14);
        // SubjectName must have at least three characters. Code 12 shifts the third letter from x
        // 325 to 323.
        PdfBuilder.AddLetter(examInfo.Subject.SubjectName.ToUpper()[2], examInfo.Subject.SubjectCode == 12 ? 323 : 325, nameLinePosition, 14);

        // UiLinkedBarcode needs at least 13 characters, or this block throws. The cells run from x
        // 220 to 409, about 15.75 points apart, and characters past index 12 are never printed.
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[0], 220, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[1], 236, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[2], 252, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[3], 267, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[4], 283, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[5], 299, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[6], 314, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[7], 330, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[8], 346, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[9], 362, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[10], 377, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[11], 393, linkedBarcodeValueRow, 18);
        PdfBuilder.AddLetter(kimBlank.UiLinkedBarcode[12], 409, linkedBarcodeValueRow, 18);
        // The same cell holds '2' in Blank2Sh2Builder, which otherwise repeats this layout without
        // the linked-barcode digits.
        PdfBuilder.AddLetter('1', 477, linkedBarcodeValueRow, 18);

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
