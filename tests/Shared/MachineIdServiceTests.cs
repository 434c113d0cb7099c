/*
 * Starts the machine-id web service on a real loopback port inside a temporary folder and points
 * the shared application services at it through in-memory configuration. The tests then check the
 * computer hash, the print number register, the CUPS settings check, the file saver and the folder
 * permissions against that service. The constructor builds both the server and the program's
 * service provider, and Dispose tears them down and deletes the folder. xUnit runs the constructor
 * afresh for each test, so no test sees another test's files.
 */
extern alias MachineId;
using System.Security.Cryptography;
using Kim.Extension;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Scheduler.Core.Enums;
using Shared.Application;
using Shared.Application.Contracts.Enums;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Shared.Application.Services;
using Shared.Application.Utils;
using File = System.IO.File;

namespace Tests.Shared;

// A program's shared services, registered as 001 does, against the machine-id service (027) on a real port.
public class MachineIdServiceTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("umi-").FullName;
    private readonly WebApplicationFactory<MachineId::Program> _umi;
    private readonly ServiceProvider _program;
    private readonly string _url;

    public MachineIdServiceTests()
    {
        // The written configuration has no PreserveJobHistory line, which the CUPS test expects to
        // be reported before it appends one.
        File.WriteAllText(Path.Combine(_dir, "cupsd.conf"), "LogLevel warn\nPreserveJobFiles No\n");
        // Port 0 lets the system choose a free port, and the service keeps its hidden files and
        // reads cupsd.conf inside the temporary folder.
        _umi = new WebApplicationFactory<MachineId::Program>().WithWebHostBuilder(b => b
            .UseSetting("ApplicationOptions:HiddenFolder", Path.Combine(_dir, "hidden"))
            .UseSetting("CupsConfigFile", Path.Combine(_dir, "cupsd.conf"))
            .UseSetting("Urls", "http://127.0.0.1:0"));
        // UseKestrel and StartServer make the factory listen on a real socket instead of an
        // in-memory test server, so clients built outside the factory can reach it by URL. The
        // base address can be read only after the server has started.
        _umi.UseKestrel();
        _umi.StartServer();
        _url = _umi.CreateClient().BaseAddress!.ToString();

        var services = new ServiceCollection();
        // AppDbPath and FullPackagePath point into the temporary folder, and the permissions test
        // checks both of them there.
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string>
            {
                ["UmiWebApiBaseUrl"] = _url, ["DbNames:AppDbPath"] = _dir + "/db", ["FullPackagePath"] = _dir + "/full"
            }).Build());
        services.AddLogging().AddMemoryCache();
        services.AddSingleton<LinuxVersion>();
        services.AddSingleton<IConfigurationService, EgeConfiguration>();
        services.AddSingleton<IComputerUniqueHashRepository, DbHash>();
        services.ConfigureSharedApplicationServices();
        // Options configure actions run in registration order, so these file names and this hidden
        // folder override any values configured earlier.
        services.Configure<ApplicationOptions>(opt =>
        {
            opt.Dbo2RegistryFileName = ".syscache2";
            opt.KimNumbersRegistryFileName = ".syscachek";
            opt.HiddenFolder = "/var/lib/.syscache-hoste";
        });
        services.ConfigurePrintRegisterARM();
        _program = services.BuildServiceProvider();
    }

    public void Dispose()
    {
        _program.Dispose();
        _umi.Dispose();
        Directory.Delete(_dir, true);
    }

    [Fact]
    public async Task ComputerHash_ComesFromTheMachineIdService_AndJoinsTheDatabaseHash()
    {
        var info = _program.GetRequiredService<IComputerInfoService>();

        var data = await info.GetSysDataAsync();

        Assert.Equal(File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : null, data.MachineID);
        Assert.Equal(Environment.ProcessorCount, data.Cores);
        Assert.Equal(data.GetHashValue(), await info.GetComputerUniqueHashValueAsync());
        // The unique hash is the MD5 of the repository's hash with the system data's hash
        // appended; here the repository hash is db-hash from the DbHash stub.
        Assert.Equal(("db-hash" + data.GetHash()).GetMd5Hash(), await info.GetComputerUniqueHashAsync());

        // With the service stopped, a fresh ComputerInfoService over an empty memory cache cannot
        // answer from a value cached above, so the call must fail. ThrowsAsync<Exception> matches
        // only the exact Exception type, not a subclass.
        await _umi.DisposeAsync();
        var offline = ActivatorUtilities.CreateInstance<ComputerInfoService>(_program, new MemoryCache(new MemoryCacheOptions()));
        var error = await Assert.ThrowsAsync<Exception>(offline.GetComputerUniqueHashValueAsync);
        Assert.Equal("Не удалось получить идентификатор компьютера.", error.Message);
    }

    [Fact]
    public async Task PrintRegister_KeepsEachNumberOnce_InTheHiddenFilesThatTheProgramNames()
    {
        using var scope = _program.CreateScope();
        var register = scope.ServiceProvider.GetRequiredService<IPrintRegisterService>();
        var options = _program.GetRequiredService<IOptions<ApplicationOptions>>().Value;

        // The second call repeats 0002, which the register stores only once, keeping the order of
        // first appearance.
        await register.SetKimNumber(new PrintRegisterArgument { Numbers = ["0001", "0002"], Options = options });
        await register.SetKimNumber(new PrintRegisterArgument { Numbers = ["0002", "0003"], Options = options });
        await register.SetDbo2Number(new PrintRegisterArgument { Numbers = ["2500000000003"], IsStandardWaveType = true, Options = options });

        Assert.Equal(["0001", "0002", "0003"], await register.ReadKimNumberList(new PrintRegisterArgument { Options = options }));
        Assert.Equal(["2500000000003"], await register.ReadDbo2NumberList(new PrintRegisterArgument { Options = options }));
        // The file lands in the service's hidden folder, not in the HiddenFolder configured for
        // the program, with one number per line and a trailing newline.
        Assert.Equal("0001\n0002\n0003\n", File.ReadAllText(Path.Combine(_dir, "hidden", ".syscachek")));
        // A registry file name that was never written reads as an empty list instead of failing.
        Assert.Empty(await register.ReadKimNumberList(new PrintRegisterArgument { Options = new() { KimNumbersRegistryFileName = ".new" } }));
    }

    [Fact]
    public async Task CupsCheck_NamesWhatCupsdConfLacks()
    {
        var umi = new UniqueMachineIdService.MachineIdService(_url, new HttpClient());

        Assert.Equal("Missing in cupsd.conf: PreserveJobHistory No", await umi.CheckCupsSettingsAsync());
        // Two spaces and a lowercase value still satisfy the check, so it compares loosely on
        // whitespace and case.
        File.AppendAllText(Path.Combine(_dir, "cupsd.conf"), "PreserveJobHistory  no\n");
        Assert.Equal("OK", await umi.CheckCupsSettingsAsync());
        using var scope = _program.CreateScope();
        // The program's own CupsSettingsService, which reaches the service through configuration,
        // must then complete without throwing.
        await scope.ServiceProvider.GetRequiredService<CupsSettingsService>().CheckCupsSettingsAsync();
    }

    [Fact]
    public void FileSaver_OverwritesTheFile_AndGivesBackTheMd5OfWhatItWrote()
    {
        var saver = _program.GetRequiredService<IFileSaver>();
        var file = Path.Combine(_dir, "a", "b.txt");

        // The second write is shorter and must replace the whole file, because any leftover tail
        // of the first text would fail the content check.
        saver.Save(file, "a longer old text"u8.ToArray());
        var md5 = saver.Save(file, "new"u8.ToArray());

        Assert.Equal("new", File.ReadAllText(file));
        Assert.Equal(Convert.ToHexString(MD5.HashData("new"u8)), md5, ignoreCase: true);
    }

    [Fact]
    public async Task GrantFolderPermissions_OpensTheSharedFoldersToEveryUser()
    {
        await _program.GetRequiredService<IConfigurationService>().GrantFolderPermissions();

        // Only the other-users write bit is masked out and compared, so the other mode bits go
        // unchecked.
        Assert.All(new[] { "db", "full" }, d =>
            Assert.Equal(UnixFileMode.OtherWrite, File.GetUnixFileMode(Path.Combine(_dir, d)) & UnixFileMode.OtherWrite));
    }

    /// <summary>
    /// Returns a fixed database hash, which the computer-hash test expects at the start of the MD5
    /// input.
    /// </summary>
    private class DbHash : IComputerUniqueHashRepository
    {
        public Task<string> GetComputerUniqueHashAsync() => Task.FromResult("db-hash");
    }

    /// <summary>
    /// Supplies fixed values for the abstract settings of ConfigurationService, so the base class
    /// can be built with the test configuration; the last test calls its GrantFolderPermissions.
    /// </summary>
    private class EgeConfiguration(LinuxVersion version, IConfiguration config, ILogger<EgeConfiguration> logger)
        : ConfigurationService(version, config, logger)
    {
        public override bool AllowInternetDefaultValue => false;
        public override bool ShowCheckEM => false;
        public override bool LocalOnlyPrinter => true;
        public override string AppDisplayName => "test";
        public override string AppName => "test";
        public override ExamType ExamType => ExamType.GIA11;
        public override string ReportPrefix => "GIA11";
        public override EncryptionType EncryptionType => EncryptionType.EgeGost;
        public override bool UseElVed => false;
        public override bool CreateScanAuditoriumFromKey => true;
        public override bool IsCertificatePackageRequired => true;
    }
}
