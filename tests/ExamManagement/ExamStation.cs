using App.Configuration.Ege.Services;
using Crypto.Application.Contracts.Models;
using Crypto.Application.Gost;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Ege;
using ExamManagement.Ef.Migration;
using FileStorage.Application.Contracts;
using FullPackage.Domain;
using FullPackage.Domain.Ege;
using Kim.Creator.Package;
using Kim.Crypto.Infrastructure;
using Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;
using Kim.Entities.Packages;
using Kim.Compress.ZipOptions;
using Kim.Compress.ZipOptions.Ege;
using Kim.Serializer.Serializer;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Application;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Shared.Application.Services;
using Shared.Domain;
using Shared.Ef.Services;
using SymmetricKeys.Application.Melrilor;
using ExamManagementAuditorium = ExamManagement.Application.Contracts.Models.Auditorium;
using ISymmetricKeyService = SymmetricKeys.Application.Contracts.Services.ISymmetricKeyService;

namespace Tests.ExamManagement;

/// <summary>
/// The exam-management, key and package areas registered as App.Configuration.Ege joins them, on a
/// new SQLite file that UseExamManagementDbMigration migrates; and the steps that lead to an exam
/// module with its key activated, which the audio, voice and kege tests reuse.
/// </summary>
public sealed class ExamStation : IDisposable
{
    public const int Region = 77, Station = 1234, Auditorium = 101;
    public const string ComputerHash = "0f1e2d3c4b5a69788796a5b4c3d2e1f0", Pin = "12345678";
    public static readonly DateTime ExamDate = DateTime.Today;
    private readonly string _name = "exam-tests-" + Guid.NewGuid().ToString("N");
    public string Dir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _name);
    public readonly IServiceProvider Root;
    private readonly IServiceScope _scope;
    private readonly bool _own = true;

    /// <summary>Over a started program's own services, whose settings use <see cref="Settings"/> of this name.</summary>
    public ExamStation(IServiceProvider program, string name)
    {
        _name = name;
        _own = false;
        Root = program;
        _scope = Root.CreateScope();
    }

    /// <summary>The settings of a station folder: its database, packages and computer hash.</summary>
    public static Dictionary<string, string> Settings(string name) => new()
    {
        ["DbNames:AppDbPath"] = "%appdata%/" + name + "/Database",
        ["DbNames:AppDb"] = "exam.db",
        ["FullPackagePath"] = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name, "packages"),
        ["ComputerUniqueHash"] = ComputerHash,
    };

    /// <param name="configure">the registrations of the area under test (e.g. ConfigureAudioEge)</param>
    public ExamStation(Action<IServiceCollection, IConfiguration> configure = null)
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(Settings(_name)).Build();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(config).AddLogging().AddMemoryCache();
        services.AddSingleton<IDbSettings, global::Shared.Ef.Ege.Services.DbSettings>()
            .AddSingleton<IBSerializer, CryptoSerializerEge>()
            .AddSingleton<IZipOptions, ZipOptionsEge>()
            .AddSingleton<IConfigurationService, ConfigurationServiceEge>()
            .AddSingleton<LinuxVersion>();
        services.ConfigureSharedApplicationServices();
        services.ConfigureSharedDomain();
        services.ConfigureFullPackagesDomain();
        services.ConfigureFullPackagesDomainEge();
        services.ConfigureSymmetricKeysEge(config);
        services.ConfigureExamManagementEge(config);
        services.ConfigureCryptoGost();
        services.FileStorageExtension();
        services.ConfigureExamManagementDbMigration(config);
        services.Configure<ApplicationOptions>(_ => { });
        services.ConfigurePrintRegisterARM();
        configure?.Invoke(services, config);
        Root = services.BuildServiceProvider();
        Root.UseExamManagementDbMigration().GetAwaiter().GetResult();
        _scope = Root.CreateScope();
    }

    public T Get<T>() => _scope.ServiceProvider.GetRequiredService<T>();

    public void Dispose()
    {
        _scope.Dispose();
        if (_own) ((IDisposable)Root).Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }

    /// <summary>The station's requisites, as the settings page saves them.</summary>
    public Task SaveStationAsync(int region = Region) => Get<ISettingsService>().SaveSettingsAsync(new Settings
    {
        Station = new global::ExamManagement.Application.Contracts.Models.Station { RegionCode = region, StationCode = Station, ComputerNumber = 1 },
    });

    /// <summary>
    /// An internet package written with the outside library's PackageCreator; its KIM material is
    /// what <paramref name="material"/> gives.
    /// </summary>
    public string WritePackage(int subjectCode, IEnumerable<(PackageType, Guid, int, List<PackageKim>)> material = null, int region = Region)
    {
        Directory.CreateDirectory(Dir);
        var path = Path.Combine(Dir, $"ip_{subjectCode}_{Guid.NewGuid():N}.zip");
        new PackageCreator().CreateFullPackage(path, new FullPackageMetadata
        {
            ExamDate = ExamDate, SubjectCode = subjectCode, RegionCode = region, PackageCount = 1,
            CreateDate = DateTime.Now, KimNumbers = ["0000001"],
        }, material ?? []);
        return path;
    }

    /// <summary>Loads the package and creates its first allowed exam module, as the exam list does.</summary>
    public async Task<int> CreateModuleAsync(string packagePath)
    {
        var upload = await Get<IInternetPackageService>().DownloadAsync(packagePath, false);
        Assert.True(upload.Success, upload.Reason);
        var modules = Get<IExamModulesService>();
        var collection = await modules.GetByInternetPackageAsync(upload.InternetPackage.Id);
        collection.Items.First(i => i.IsAllowed).Selected = true;
        await modules.SaveAsync(collection);
        return (await modules.GetExamModulesAsync(true)).Last().Id;
    }

    /// <summary>
    /// A token: a new key container of the outside library, checked and loaded as the token page does.
    /// </summary>
    public System.Security.Cryptography.X509Certificates.X509Certificate2 LoadToken()
    {
        SoftContainer.Root = Path.Combine(Path.GetTempPath(), "exam-tests-containers");
        var name = "token-" + Guid.NewGuid().ToString("N");
        SoftContainer.Create(name, Pin, "Член ГЭК");
        var crypto = Get<Crypto.Application.Contracts.Services.ICryptoService>();
        Assert.True(crypto.CheckToken(new TokenInput { Container = name, Pwd = Pin }, true).Success);
        return crypto.GetCertificate();
    }

    /// <summary>
    /// The key file of the exam, written with the outside library: the session key wrapped for the
    /// token, for this computer and auditorium.
    /// </summary>
    public async Task<string> WriteKeyAsync(GostCryptoService writer, int keyId, int subjectCode,
        System.Security.Cryptography.X509Certificates.X509Certificate2 token, int station = Station)
    {
        var metadata = new KeyExchangeMetadata
        {
            ExamDate = ExamDate, RegionCode = Region, StationCode = station,
            KeyExchanges = [new KeyExchange
            {
                SubjectCode = subjectCode, AuditoryCode = Auditorium, ComputerUniqueHash = ComputerHash,
                Receivers = [writer.ExportSessionKey(token, keyId)], PackageNumbers = [new PackageNumber { KimNumber = "0000001" }],
            }],
            AuditoiesInfo = [new AuditoryPlanning { AuditoryCode = Auditorium, SubjectCode = subjectCode, ParticipantCount = 15 }],
        };
        var path = Path.Combine(Dir, $"key_{subjectCode}_{Guid.NewGuid():N}.bin");
        await System.IO.File.WriteAllBytesAsync(path, await Get<IBSerializer>().SerializeAsync(metadata));
        return path;
    }

    /// <summary>
    /// An exam module with its symmetric key activated (the systemIdentity_{id} cache entry set):
    /// the station, the package (its material made by <paramref name="material"/> with the writer
    /// and the session key's id, e.g. KIMs encrypted with writer.Encrypt(data, true, keyId)), the
    /// module, its auditorium, the token, the key. Returns the module's id.
    /// </summary>
    public async Task<int> ActivatedModuleAsync(int subjectCode = 1,
        Func<GostCryptoService, int, IEnumerable<(PackageType, Guid, int, List<PackageKim>)>> material = null)
    {
        await SaveStationAsync();
        var token = LoadToken();
        var writer = new GostCryptoService();
        var keyId = writer.ExportSessionKey(token).SystemIdentity;
        var moduleId = await CreateModuleAsync(WritePackage(subjectCode, material?.Invoke(writer, keyId)));
        await Get<IAuditoriumService>().UpdateSingleAuditoriumAsync(new ExamManagementAuditorium { ExamModuleId = moduleId, Code = Auditorium });
        await Get<ITokenCertificateService>().SaveTokenCertificateAsync(moduleId,
            Get<Crypto.Application.Contracts.Services.ICryptoService>().GetCertificateInfo());
        var keys = Get<ISymmetricKeyService>();
        var saved = await keys.SaveSymmetricKeyAsync(moduleId, await WriteKeyAsync(writer, keyId, subjectCode, token));
        Assert.True(saved.Success, string.Join("; ", saved.Errors ?? []));
        await keys.ActivateKeyAsync(moduleId);
        return moduleId;
    }
}
