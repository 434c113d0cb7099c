extern alias MachineId;
using System.Diagnostics;
using System.Security.Cryptography;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Crypto.Infrastructure;
using Kim.Entities.Entity;
using Kim.Entities.Packages;
using Kim.Integrations.KimInterface;
using Kim.Serializer.Serializer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Print.Application.Ege;
using Print.Ef;
using Reports.Domain;
using Tests.ExamManagement;
using Voice.Application;
using Voice.Application.Contracts.Enums;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Services;
using Voice.Application.Ege;
using Voice.Domain;
using Voice.Domain.Ege;
using Voice.Ef;

namespace Tests.Voice;

/// <summary>
/// The exam station with the voice areas registered as App.Configuration.Ege joins them (with the
/// reports and print areas they call), the machine-id service on a real port and generated header
/// keys; its oral exam module holds one participant KIM in its internet package.
/// </summary>
public sealed class VoiceStation : IDisposable
{
    public const int Subject = 29;
    public const string RegNumber = "2500000000003", KimNumber = "0000001";
    public static readonly byte[] Pdf = "%PDF-1.4 kim"u8.ToArray(), TaskAudio = "OggS task"u8.ToArray();
    public readonly ExamStation Exam;
    private readonly WebApplicationFactory<MachineId::Program> _umi =
        new WebApplicationFactory<MachineId::Program>().WithWebHostBuilder(b => b.UseUrls("http://127.0.0.1:0"));

    public VoiceStation()
    {
        _umi.UseKestrel();
        _umi.StartServer();
        var settings = new Dictionary<string, string>
        {
            ["UmiWebApiBaseUrl"] = _umi.CreateClient().BaseAddress!.ToString(),
            ["HEADER_CRYPTO_KEY_BASE64"] = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)),
            ["HEADER_CRYPTO_IV_BASE64"] = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)),
        };
        Exam = new ExamStation((s, c) =>
        {
            s.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddConfiguration(c).AddInMemoryCollection(settings).Build());
            s.ConfigureReports();
            s.ConfigurePrintEge();
            s.ConfigurePrintEf(c);
            s.ConfigureVoiceApplication();
            s.ConfigureVoiceApplicationEge();
            s.ConfigureVoiceEf(c);
            s.ConfigureVoiceDomain();
            s.ConfigureVoiceDomainEge();
        });
    }

    public string Drive => Path.Combine(Exam.Dir, "drive");

    public T Get<T>() => Exam.Get<T>();

    /// <summary>The activated module of the oral exam, its participant KIM loaded.</summary>
    public async Task<int> LoadedModuleAsync()
    {
        var id = await Exam.ActivatedModuleAsync(Subject, Material);
        await Get<IVoiceKimService>().LoadInternetPackageAsync(id);
        return id;
    }

    private static IEnumerable<(PackageType, Guid, int, List<PackageKim>)> Material(GostCryptoService writer, int keyId)
    {
        var metadata = new VoiceKimMetaData
        {
            KimNumber = KimNumber, SubjectCode = Subject,
            Tasks = [new() { Number = 1, Label = "Task 1", TaskItems = [new() { Number = 1, WavName = "task1.ogg", Answers = [new() { Number = 1, AnswerDuration = 60, IsLast = true }] }] }],
        };
        var kim = new KimCreator().WriteKim(new VoiceKimItem
        {
            RegistrationNumbers = [new() { RegistrationNumber = RegNumber, KimNumber = KimNumber, Variant = 1 }],
            VoiceKimWav = [new VoiceKimWav { Name = "task1.ogg", Data = TaskAudio }],
            PdfKim = Pdf,
            Metadata = XSerializer.Serialize(metadata),
        });
        var file = new CryptoKimCreator().WriteCryptoKim(new CryptoKim { EncryptedKim = writer.Encrypt(kim, true, keyId) });
        return [(PackageType.Internet, Guid.NewGuid(), 1, [new PackageKim { FileName = "kim.bin", Kim = file }])];
    }

    /// <summary>A second of sound recorded as the browser sends it (WebM, Opus), made with ffmpeg.</summary>
    public static byte[] Webm(int hz = 440)
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".webm");
        using (var ffmpeg = Process.Start("ffmpeg", $"-loglevel error -f lavfi -i sine=frequency={hz}:duration=1 -c:a libopus {file}"))
            ffmpeg.WaitForExit();
        var data = File.ReadAllBytes(file);
        File.Delete(file);
        return data;
    }

    public static VoiceRecord Record(int task, byte[] file, RecordType type = RecordType.Answer) => new()
    {
        TaskNumber = task, RecordType = type, StartTime = DateTime.Now.AddSeconds(-1), EndTime = DateTime.Now,
        File = file, FileName = $"{KimNumber}_{task}.webm", ContentType = "audio/webm",
    };

    public void Dispose()
    {
        Exam.Dispose();
        _umi.Dispose();
    }
}
