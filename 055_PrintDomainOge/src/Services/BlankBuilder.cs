/*
 * Base class for the blank builders. It wraps one IPdfBuilder, passes Load and AddText calls to
 * it, and gives subclasses QR, barcode and test-panel helpers. Those helpers place their output at
 * positions read from virtual properties. Subclasses implement Build, which draws onto whatever
 * template Load put into PdfBuilder, so Load comes first.
 */
using System;
using System.Drawing;
using BarCodesUtils;
using iText.Barcodes.Qrcode;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Shared.Domain.Contracts.Pdf;

namespace Print.Domain.Oge.Services;

public abstract class BlankBuilder : IBlankBuilder
{
    /// <summary>
    /// Dimensions are passed to AddBarcode unchanged. The right barcode is slightly smaller at 127
    /// by 20.
    /// </summary>
    protected virtual PdfBarcodeSize LeftBarcodeSize { get; set; } = new()
    {
        Height = 21,
        Width = 138
    };
    
    protected virtual PdfBarcodeSize RightBarcodeSize { get; set; } = new()
    {
        Height = 20,
        Width = 127
    };
    
    /// <summary>
    /// Virtual, so a subclass can override a position with a getter alone, as BlankTestBuilder
    /// does.
    /// </summary>
    protected virtual Point LeftBarcodeLocation { get; set; } = new(53, 684);
    protected virtual Point RightBarcodeLocation { get; set; } = new(550, 815);
    protected virtual Point QrLocation { get; set; } = new(17, 730);

    protected BlankBuilder(IPdfBuilder pdfBuilder)
    {
        PdfBuilder = pdfBuilder;
    }
    
    /// <summary>
    /// Shared by every helper. Each builder draws into this one document until ToByteArray is
    /// called.
    /// </summary>
    protected IPdfBuilder PdfBuilder { get; set; }

    /// <summary>
    /// Returns this, so AddText can be chained after loading.
    /// </summary>
    public IBlankBuilder Load(byte[] template)
    {
        PdfBuilder.Load(template);
        return this;
    }

    public IBlankBuilder AddText(string message, float x, float y, bool isRotate90, float fontSize = 32)
    {
        PdfBuilder.AddText(message, x, y, isRotate90, fontSize);
        return this;
    }

    public abstract byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false);

    protected virtual string GetQr(string barcode, string linkedBarcode, ExamInfo examInfo)
    {
        // TmeGeneration takes DateTime.Now, so two builds of the same blank produce different QR
        // data.
        return QrCodeGenerator.GetBlankQrData(new QrCodeParam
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
        });
    }
    
    protected virtual void AddQr(string barocode, string linkedBarcode, ExamInfo examInfo)
    {
        var qr = GetQr(barocode, linkedBarcode, examInfo);
        // Placed at QrLocation with a fixed scale of 2.3.
        PdfBuilder.AddQr(qr, 2.3f, QrLocation.X, QrLocation.Y);
    }
    
    protected virtual void AddLeftBarcode(string barcode)
    {
        // Drawn as an EAN-13 barcode with both bool flags cleared. The right barcode sets both
        // flags.
        PdfBuilder.AddBarcode(barcode, LeftBarcodeLocation.X, LeftBarcodeLocation.Y, false, false, LeftBarcodeSize, isEAN13: true);
    }

    protected virtual void AddRightBarcode(string barcode)
    {
        PdfBuilder.AddBarcode(barcode, RightBarcodeLocation.X, RightBarcodeLocation.Y, true, true, RightBarcodeSize, isEAN13: true);
    }
    
    protected virtual void AddTestInfo(ExamInfo examInfo)
    {
        // The panel is 150 by 60 at (425, 560). AuditoriumCode 7 shows as "0007" and
        // ComputerNumber 5 as "005", and the print time is the local clock at the call.
        PdfBuilder.AddTestSummaryPanel(425, 560, 150, 60, new []
        {
            "Тестовый комплект ЭМ",
            $"№ аудитории: {examInfo.AuditoriumCode:0000}",
            $"№ компьютера: {examInfo.ComputerNumber:000}",
            $"Дата сдачи экзамена:{examInfo.ExamDate:dd.MM.yy}",
            $"Время печати: {DateTime.Now:dd.MM.yy HH:mm:ss}"
        });
    }
}
