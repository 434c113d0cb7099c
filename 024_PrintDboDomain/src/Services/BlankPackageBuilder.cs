/*
 * Stamps a PDF blank template with the region code, the subject code and name, a QR code and two
 * barcodes, and returns the finished document as bytes; it also merges several PDFs into one.
 * Callers set state through the fluent Add methods, each returning the same instance, and then
 * call Build. Station info, number and template must be set before Build, while the subject is
 * optional. Build loads the template into the injected PDF builder and draws everything onto that
 * loaded document. Positions and barcode sizes are virtual properties, so a subclass can move
 * them.
 */
using System.Drawing;
using BarCodesUtils;
using Microsoft.Extensions.Logging;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using Shared.Domain.Contracts.Pdf;
using PrintDbo.Domain.Shared.Models;
using PrintDbo.Domain.Shared.Services;

namespace PrintDbo.Domain.Services;

/// <inheritdoc cref="IBlankPackageBuilder" />
internal class BlankPackageBuilder : IBlankPackageBuilder
{
    private readonly IPdfBuilder _pdfBuilder;
    private readonly ILogger<BlankPackageBuilder> _logger;
    
    /// <summary>
    /// These are null-forgiving fields that Build and GetQr dereference without checks, so
    /// AddStationInfo and AddNumber must be called before Build.
    /// </summary>
    private StationInfo _stationInfo = null!;
    private string _number = null!;
    private ExamType _examType;
    
    /// <summary>
    /// Optional: when null, Build skips the subject cells and GetQr sends subject code 0.
    /// </summary>
    private Subject? _subject;
    private byte[]? _template;
    
    protected virtual Point LeftBarcodeLocation { get; set; } = new Point(53, 676);
    protected virtual Point RightBarcodeLocation { get; set; } = new Point(550, 815);
    protected virtual Point QrLocation { get; set; } = new Point(17, 730);
    
    protected virtual PdfBarcodeSize LeftBarcodeSize { get; set; } = new PdfBarcodeSize { Height = 21, Width = 138 };
    protected virtual PdfBarcodeSize RightBarcodeSize { get; set; } = new PdfBarcodeSize { Height = 20, Width = 127 };

    
    public BlankPackageBuilder(IPdfBuilder pdfBuilder, ILogger<BlankPackageBuilder> logger)
    {
        _pdfBuilder = pdfBuilder;
        _logger = logger;
    }
    
    /// <inheritdoc />
    public IBlankPackageBuilder AddStationInfo(StationInfo stationInfo)
    {
        _stationInfo = stationInfo;
        return this;
    }

    /// <inheritdoc />
    public IBlankPackageBuilder AddNumber(string number)
    {
        _number = number;
        return this;
    }

    /// <inheritdoc />
    public IBlankPackageBuilder AddExamType(ExamType examType)
    {
        _examType = examType;
        return this;
    }

    /// <inheritdoc />
    public IBlankPackageBuilder AddSubject(Subject? subject)
    {
        _subject = subject;
        return this;
    }

    /// <inheritdoc />
    public IBlankPackageBuilder AddTemplate(byte[] template)
    {
        _template = template;
        return this;
    }

    /// <inheritdoc />
    public byte[] Build()
    {
        // The template must be loaded first, because every later Add call draws onto the loaded
        // document.
        _pdfBuilder.Load(_template!);
        
        const float firstRow = 757f;
        const float secondRow = 759f;
        
        // The 00 format pads the region code to two digits, so region 7 gives "07", and '0' and
        // '7' go into the cells at X 159 and 175.
        _pdfBuilder.AddLetter($"{_stationInfo.RegionCode:00}"[0], 159f, firstRow, 18);
        _pdfBuilder.AddLetter($"{_stationInfo.RegionCode:00}"[1], 175f, firstRow, 18);
        
        if (_subject is not null)
        {
            _pdfBuilder.AddLetter($"{_subject.SubjectCode:00}"[0], 225f, firstRow, 18);
            _pdfBuilder.AddLetter($"{_subject.SubjectCode:00}"[1], 241f, firstRow, 18);
            
            // Only the first three characters of the upper-cased subject name are drawn, one per
            // cell, so a name shorter than three characters makes the indexing throw.
            _pdfBuilder.AddLetter(_subject.SubjectName.ToUpper()[0], 294f, secondRow, 14);
            _pdfBuilder.AddLetter(_subject.SubjectName.ToUpper()[1], 310f, secondRow, 14);
            _pdfBuilder.AddLetter(_subject.SubjectName.ToUpper()[2], 325f, secondRow, 14);
        }
        
        // The QR payload includes the current time, so two builds with the same inputs give
        // different QR codes.
        var qr = GetQr(_number);
        _pdfBuilder.AddQr(qr, 2.3f, QrLocation.X, QrLocation.Y, iText.Barcodes.Qrcode.ErrorCorrectionLevel.M);
        
        _logger.LogInformation("add ean with code '" + _number);
        _pdfBuilder.AddBarcode(_number, LeftBarcodeLocation.X, LeftBarcodeLocation.Y, false, false, LeftBarcodeSize, true);
        _pdfBuilder.AddBarcode(_number, RightBarcodeLocation.X, RightBarcodeLocation.Y, true, true, RightBarcodeSize, true);
        
        return _pdfBuilder.ToByteArray();
    }

    /// <inheritdoc />
    public byte[] MergePdf(IEnumerable<byte[]> pdfPages)
    {
        // Merging goes straight to the PDF builder and uses none of the state set by the Add
        // methods.
        return _pdfBuilder.MergePdf(pdfPages);
    }
    
    /// <summary>
    /// Builds the QR payload from the station info, the number and the exam type, with the reserve
    /// flag, the auditorium code and the second barcode held at fixed values.
    /// </summary>
    protected virtual string GetQr(string barcode)
    {
        return QrCodeGenerator.GetBlankQrData(new QrCodeParam
        {
            Barcode = barcode,
            TmeGeneration = DateTime.Now,
            ComputerUniqueHash = _stationInfo.ComputerUniqueHash,
            RegionCode = _stationInfo.RegionCode,
            StationCode = _stationInfo.StationCode,
            SubjectCode = _subject?.SubjectCode ?? 0,
            PositionNumber = _stationInfo.ComputerNumber,
            IsReserve = false,
            examType = _examType,
            
            BarcodeC = "0000000000000",
            AuditoriumCode = 0
        });
    }
}
