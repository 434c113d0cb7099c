using BarCodesUtils;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Print.Application.Ege;
using Print.Ef;
using Reports.Domain;
using Scan.Application;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Application.Ege;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Metadata;
using SixLabors.ImageSharp.PixelFormats;
using Tests.ExamManagement;
using Tests.Programs;
using ZXing;

namespace Tests.Scan;

/// <summary>
/// The exam station with the scan area registered as App.Configuration.Ege joins it (with the report
/// and print areas the scan reports use), the recognition server on a real port whose address
/// RegisterRecognitionApi gives, the machine-id service the reports ask, an exam module of subject 1
/// and its auditorium 0101. The scan process keeps one recognition client for the program, so all
/// stations share one recognition server (and one machine-id service).
/// </summary>
public sealed class ScanStation : IDisposable
{
    public const int Room = ExamStation.Auditorium;
    public readonly ExamStation Exam;
    public int ModuleId, RoomId;

    public ScanStation()
    {
        IConfiguration config = null;
        Exam = new ExamStation((s, c) =>
        {
            config = new ConfigurationBuilder().AddConfiguration(c).AddInMemoryCollection(new Dictionary<string, string>
                { ["RecognitionApiBaseUrl"] = Hosts.RecognitionServer, ["UmiWebApiBaseUrl"] = Hosts.MachineIdService }).Build();
            s.AddSingleton(config);
            s.ConfigureReports();
            s.ConfigurePrintEge();
            s.ConfigurePrintEf(c);
            s.ConfigureScanEge(c);
        });
        Exam.Root.RegisterRecognitionApi(config);
        Exam.SaveStationAsync().GetAwaiter().GetResult();
        ModuleId = Exam.CreateModuleAsync(Exam.WritePackage(1)).GetAwaiter().GetResult();
        Get<IScanAuditoriumService>().SetPrintedAsync(ModuleId, Room, 2).GetAwaiter().GetResult();
        RoomId = Get<IScanAuditoriumService>().GetAsync(ModuleId, Room).GetAwaiter().GetResult().Id;
    }

    public T Get<T>() => Exam.Get<T>();

    public Task<int> SessionAsync(int roomId = 0) => Get<IScanProcessService>()
        .CreateScanSessionAsync(new Scanner { Name = "pnm:0", Vendor = "Noname", Model = "PNM file reader" }, roomId == 0 ? RoomId : roomId);

    /// <summary>
    /// A scanned answer blank: 300 dpi A4, its EAN-13 in the bottom right corner and, unless
    /// <paramref name="qr"/> is false, the blank's QR (printed for this station) in the top left;
    /// without an EAN-13, a page with a drawing and no codes.
    /// </summary>
    public static byte[] Blank(string ean, bool qr = true, int dpi = 300)
    {
        using var image = new Image<L8>(2480, 3508, new L8(255));
        if (ean == null)
            for (var y = 1000; y < 1400; y++)
                for (var x = 1000; x < 1400; x++)
                    image[x, y] = new L8(0);
        else
            Draw(image, BarcodeFormat.EAN_13, ean, 1600, 3150, 700, 220);
        if (qr && ean != null)
            Draw(image, BarcodeFormat.QR_CODE, QrCodeGenerator.GetBlankQrData(new QrCodeParam
            {
                Barcode = ean, BarcodeC = ean, examType = global::Scheduler.Core.Enums.ExamType.GIA11, ComputerUniqueHash = ExamStation.ComputerHash,
                SubjectCode = 1, RegionCode = ExamStation.Region, StationCode = ExamStation.Station, AuditoriumCode = Room,
                PositionNumber = 1, TmeGeneration = DateTime.Now
            }), 150, 150, 500, 500);
        image.Metadata.ResolutionUnits = PixelResolutionUnit.PixelsPerInch;
        image.Metadata.HorizontalResolution = image.Metadata.VerticalResolution = dpi;
        using var ms = new MemoryStream();
        image.SaveAsPng(ms);
        return ms.ToArray();
    }

    private static void Draw(Image<L8> image, BarcodeFormat format, string value, int left, int top, int width, int height)
    {
        var matrix = new MultiFormatWriter().encode(value, format, width, height);
        for (var y = 0; y < matrix.Height; y++)
            for (var x = 0; x < matrix.Width; x++)
                if (matrix[x, y])
                    image[left + x, top + y] = new L8(0);
    }

    public void Dispose() => Exam.Dispose();
}

/// <summary>The tests that scan share the program's one recognition client, so they run one after another.</summary>
[CollectionDefinition("scan", DisableParallelization = true)]
public class ScanCollection;
