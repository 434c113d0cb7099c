/*
 * Base class for the exam blank builders. It wraps one IPdfBuilder, exposes Load and AddText as
 * chainable calls, and gives subclasses helpers that place the QR code, the two barcodes and a
 * test-info panel. Positions and sizes come from virtual properties that subclasses override, so
 * the helpers stay the same while each form sets its own layout. Subclasses implement Build, which
 * draws onto the loaded template and returns the bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Shared.Domain.Contracts.Pdf;
using BarCodesUtils;
using iText.Barcodes.Qrcode;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

/// <summary>
/// Базовый класс для построителей бланков ЕГЭ.
/// </summary>
public abstract class BlankBuilder : IBlankBuilder
{
    /// <summary>
    /// Default sizes and positions, in PDF page units. Subclasses override only the ones their form
    /// moves.
    /// </summary>
    protected virtual PdfBarcodeSize LeftBarcodeSize { get; set; } = new() { Height = 21, Width = 138 };
    protected virtual PdfBarcodeSize RightBarcodeSize { get; set; } = new() { Height = 20, Width = 127 };

    protected virtual Point LeftBarcodeLocation { get; set; } = new(53, 676);
    /// <summary>
    /// The right barcode defaults to the top-right area of the page.
    /// </summary>
    protected virtual Point RightBarcodeLocation { get; set; } = new(550, 815);
    protected virtual Point QrLocation { get; set; } = new(17, 730);


    protected BlankBuilder(IPdfBuilder pdfBuilder)
    {
        PdfBuilder = pdfBuilder;
    }

    protected IPdfBuilder PdfBuilder { get; set; }

    /// <summary>
    /// Returns this so that Load can be chained with AddText before Build.
    /// </summary>
    public IBlankBuilder Load(byte[] template)
    {
        PdfBuilder.Load(template);
        return this;
    }

    public virtual IBlankBuilder AddText(string message, float x, float y, bool isRotate90, float fontSize = 32)
    {
        PdfBuilder.AddText(message, x, y, isRotate90, fontSize);
        return this;
    }

    public abstract byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false);

    /// <summary>
    /// The QR payload combines the two barcodes, the exam identity fields and the current local
    /// time. Two builds of the same blank therefore produce different QR content.
    /// </summary>
    protected virtual string GetQr(string barcode, string linkedBarcode, ExamInfo examInfo)
    {
        var qrData = new QrCodeParam
        {
            Barcode = barcode,
            TmeGeneration = DateTime.Now,
            ComputerUniqueHash = examInfo.ComputerUniqueHash,
            RegionCode = examInfo.RegionCode,
            StationCode = examInfo.StationCode,
            SubjectCode = examInfo.Subject.SubjectCode,
            PositionNumber = examInfo.ComputerNumber,
            IsReserve = examInfo.IsReserve,
            examType = examInfo.ExamType,
            BarcodeC = linkedBarcode,
            AuditoriumCode = examInfo.AuditoriumCode
        };

        return QrCodeGenerator.GetBlankQrData(qrData);
    }

    protected virtual void AddQr(string barocode, string linkedBarcode, ExamInfo examInfo)
    {
        // Scale 2.3, with error-correction level M from iText.
        var qrCode = GetQr(barocode, linkedBarcode, examInfo);        
        PdfBuilder.AddQr(qrCode, 2.3f, QrLocation.X, QrLocation.Y, ErrorCorrectionLevel.M);            
    }

    protected virtual void AddLeftBarcode(string barcode, bool withoutText = false)
    {
        // Both barcodes are drawn as EAN-13. By default the left one shows its human-readable
        // text.
        PdfBuilder.AddBarcode(barcode, LeftBarcodeLocation.X, LeftBarcodeLocation.Y, withoutText, false, LeftBarcodeSize, isEAN13: true);
    }

    protected virtual void AddRightBarcode(string barcode, bool withoutText = true)
    {
        // By default the right barcode hides its text.
        PdfBuilder.AddBarcode(barcode, RightBarcodeLocation.X, RightBarcodeLocation.Y, withoutText, true, RightBarcodeSize, isEAN13: true);
    }

    /// <summary>
    /// The test-info panel holds a heading, the computer number padded to three digits, the exam
    /// date and the print time.
    /// </summary>
    protected virtual void AddTestInfo(ExamInfo examInfo)
    {
        var data = new List<string>
        {
            "Тестовый комплект ЭМ",
            $"№ компьютера: {examInfo.ComputerNumber:000}",
            $"Дата сдачи экзамена:{examInfo.ExamDate:dd.MM.yy}",
            $"Время печати: {DateTime.Now:dd.MM.yy HH:mm:ss}"
        };

        // A non-zero auditorium is inserted at index 1, right after the heading. For example, 12
        // becomes "№ аудитории: 0012".
        if (examInfo.AuditoriumCode > 0)
        {
            data.Insert(1, $"№ аудитории: {examInfo.AuditoriumCode:0000}");
        }

        // Fixed panel at 425,560, sized 150 by 60, on every blank.
        PdfBuilder.AddTestSummaryPanel(425, 560, 150, 60,
            data.ToArray());
    }
}
