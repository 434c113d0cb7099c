extern alias MachineId;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kim.Common.Infrastructure.Dbo2;
using Kim.Common.Infrastructure.Enums.Common;
using Kim.Serializer.Serializer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Print.Application.Ege;
using Print.Domain.Ege;
using Print.Ef;
using PrintAndScan.Application;
using PrintDbo.Application;
using PrintDbo.Domain;
using PrintDbo.Ef;
using ApplicationOptions = Shared.Application.Contracts.Models.ApplicationOptions;
using Tests.ExamManagement;

namespace Tests.Print;

/// <summary>
/// The exam station with the print areas registered as App.Configuration.Ege joins them, the
/// machine-id service (print register, CUPS check) on a real port, and the CUPS queue "exam" of
/// .ci/run, whose device is the file <see cref="PrintFile"/>.
/// </summary>
public sealed class PrintStation : IDisposable
{
    public const string Printer = "exam", PrintFile = "/tmp/exam-print.prn";
    public readonly ExamStation Exam;
    private readonly WebApplicationFactory<MachineId::Program> _umi;
    private readonly string _dir = Directory.CreateTempSubdirectory("print-").FullName;

    /// <param name="configure">more registrations of the test</param>
    public PrintStation(Action<IServiceCollection, IConfiguration> configure = null)
    {
        File.WriteAllText(Path.Combine(_dir, "cupsd.conf"), "PreserveJobFiles No\nPreserveJobHistory No\n");
        _umi = new WebApplicationFactory<MachineId::Program>().WithWebHostBuilder(b => b
            .UseSetting("ApplicationOptions:HiddenFolder", Path.Combine(_dir, "hidden"))
            .UseSetting("CupsConfigFile", Path.Combine(_dir, "cupsd.conf"))
            .UseSetting("Urls", "http://127.0.0.1:0"));
        _umi.UseKestrel(0);
        _umi.StartServer();
        var umiUrl = _umi.CreateClient().BaseAddress!.ToString();
        Exam = new ExamStation((s, c) =>
        {
            s.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddConfiguration(c)
                .AddInMemoryCollection(new Dictionary<string, string> { ["UmiWebApiBaseUrl"] = umiUrl }).Build());
            s.ConfigurePrintEge();
            s.ConfigurePrintDomainEge();
            s.ConfigurePrintEf(c);
            s.ConfigurePrintAndScanApp();
            s.ConfigurePrintDboApp();
            s.ConfigurePrintDboDomain();
            s.ConfigurePrintDboEf(c);
            configure?.Invoke(s, c);
            s.Configure<ApplicationOptions>(o =>
            {
                o.Dbo2RegistryFileName = ".syscache2";
                o.KimNumbersRegistryFileName = ".syscachek";
            });
        });
        Exam.SaveStationAsync().GetAwaiter().GetResult();
    }

    public T Get<T>() => Exam.Get<T>();

    public Task SavePrinterAsync() => SavePrinterAsync(Exam);

    public static Task SavePrinterAsync(ExamStation exam) => exam.Get<IEquipmentService>().SaveEquipmentAsync(new Equipment
    {
        EquipmentType = EquipmentType.Printer, Name = Printer, SysName = "", ChangeDate = DateTime.Now
    });

    public static string Ean(string twelve) =>
        twelve + (10 - twelve.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10) % 10;

    /// <summary>A DBO2 key file for the station: three standard and two China blank numbers of the 11-digit series.</summary>
    public static async Task<string> WriteDbo2KeyAsync(ExamStation exam, string series = "25000000000", int region = ExamStation.Region,
        int station = ExamStation.Station, string hash = ExamStation.ComputerHash)
    {
        var key = new Dbo2KeyDto { RegionCode = region, StationCode = station, ComputerUniqueHash = hash, IsStandartWaveType = true };
        for (var i = 1; i <= 5; i++)
            key.Dbo2NumbersDto.Add(new Dbo2NumbersDto { BlankKind = i <= 3 ? BlankKind.Default : BlankKind.China, Number = Ean($"{series}{i}") });
        var file = Path.Combine(exam.Dir, $"key_{region}_{station}_{hash}.dbo2");
        await using var fs = File.Create(file);
        await exam.Get<IBSerializer>().SerializeAsync(key, fs);
        return file;
    }

    /// <summary>Runs the print and waits (up to 30 s) for CUPS to write the job into the queue's file.</summary>
    public static async Task<byte[]> PrintedAsync(Func<Task> print)
    {
        File.Delete(PrintFile);
        await print();
        for (var i = 0; i < 300 && !File.Exists(PrintFile); i++)
            await Task.Delay(100);
        await Task.Delay(500);
        return await File.ReadAllBytesAsync(PrintFile);
    }

    public void Dispose()
    {
        Exam.Dispose();
        _umi.Dispose();
        Directory.Delete(_dir, true);
    }
}

/// <summary>The tests that print share the one CUPS file, so they run one after another.</summary>
[CollectionDefinition("cups", DisableParallelization = true)]
public class CupsCollection;
