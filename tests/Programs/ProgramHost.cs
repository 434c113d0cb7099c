extern alias MachineId;
extern alias RecognitionServer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Tests.ExamManagement;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Programs;

/// <summary>
/// The machine-id service and the recognition server on real ports of this machine, started once
/// for all tests, as the programs reach them over HTTP.
/// </summary>
public static class Hosts
{
    private static readonly Lazy<string> MachineIdUrl = new(() => Start(new WebApplicationFactory<MachineId::Program>()
        .WithWebHostBuilder(b => b.UseSetting("ApplicationOptions:HiddenFolder", Directory.CreateTempSubdirectory("exam-umi-").FullName))));
    private static readonly Lazy<string> RecognitionUrl = new(() => Start(new WebApplicationFactory<RecognitionServer::Program>()));

    public static string MachineIdService => MachineIdUrl.Value;
    public static string RecognitionServer => RecognitionUrl.Value;

    private static string Start<T>(WebApplicationFactory<T> server) where T : class
    {
        server = server.WithWebHostBuilder(b => b.UseSetting("Urls", "http://127.0.0.1:0"));
        server.UseKestrel();
        server.StartServer();
        return server.CreateClient().BaseAddress!.ToString();
    }
}

/// <summary>
/// A program started from its own Program in Development, with a new station folder (database,
/// packages) and the machine-id service (on a real port with a Urls setting); <see cref="Exam"/> prepares exam material through the
/// program's own services.
/// </summary>
public sealed class ProgramHost<TProgram> : IDisposable where TProgram : class
{
    public readonly WebApplicationFactory<TProgram> Factory;
    public readonly HttpClient Client;
    public readonly ExamStation Exam;

    public ProgramHost(Dictionary<string, string> settings = null)
    {
        var name = "exam-tests-" + Guid.NewGuid().ToString("N");
        var all = ExamStation.Settings(name);
        all["UmiWebApiBaseUrl"] = Hosts.MachineIdService;
        foreach (var (key, value) in settings ?? []) all[key] = value;
        Factory = new WebApplicationFactory<TProgram>().WithWebHostBuilder(b => b
            .UseEnvironment("Development")
            .ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(all)));
        if (all.ContainsKey("Urls")) Factory.UseKestrel();
        Client = Factory.CreateClient();
        Exam = new ExamStation(Factory.Services, name);
    }

    public void Dispose()
    {
        Exam.Dispose();
        Factory.Dispose();
    }
}
