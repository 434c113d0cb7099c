/*
 * Checks KegeApi's working-directory endpoints in order. No directory exists on a new station, and
 * creating it twice returns the same path. The module's exam folder is found once made under it
 * and reported gone after deletion, and an unknown module is refused. A second test checks that
 * the audio instruction is served as Ogg.
 */
using System.Net;
using Kege.Application.Contracts.Models;
using static Tests.Kege.KegeMaterial;

namespace Tests.Programs;

/// <summary>KegeApi's working directory and its audio instruction.</summary>
public class KegeWorkingDirectoryTests
{
    private const string Api = "/api/KegeWorkingDirectory/";

    [Fact]
    public async Task WorkingDirectory_IsCreatedOnceAndTheExamFolderDeleted()
    {
        using var host = KegeApiHost.Start();
        var c = host.Client;
        await host.Exam.SaveStationAsync();
        var id = await host.Exam.CreateModuleAsync(host.Exam.WritePackage(Subject));
        // Before creation there is no path to give, so the endpoint answers 204.
        await c.Call("GET", $"{Api}getWorkingDirectory", status: HttpStatusCode.NoContent);
        Assert.Equal("Рабочая папка модуля не найдена", await c.Fails("GET", $"{Api}isExamWorkingDirectoryExists?examModuleId={id}"));

        var work = (await c.Call<PathResponse>("GET", $"{Api}createWorkingDirectory")).Path;
        Assert.Equal(work, (await c.Call<PathResponse>("GET", $"{Api}createWorkingDirectory")).Path);
        Assert.Equal(work, (await c.Call<PathResponse>("GET", $"{Api}getWorkingDirectory")).Path);
        // The exam folder is made by hand, named after Day, so that the existence check has
        // something to find.
        Directory.CreateDirectory(Path.Combine(work, Day));
        Assert.Equal("true", await c.Call("GET", $"{Api}isExamWorkingDirectoryExists?examModuleId={id}"));
        await c.Call("DELETE", $"{Api}deleteExamWorkingDirectory?examModuleId={id}", status: HttpStatusCode.NoContent);
        Assert.Equal("false", await c.Call("GET", $"{Api}isExamWorkingDirectoryExists?examModuleId={id}"));
        // An id 100 past the created module stands for one that does not exist.
        Assert.Equal("Модуль не найден", await c.Fails("GET", $"{Api}isExamWorkingDirectoryExists?examModuleId={id + 100}"));
    }

    [Fact]
    public async Task AudioInstruction_IsTheEmbeddedOgg()
    {
        using var host = KegeApiHost.Start();
        using var response = await host.Client.GetAsync("/api/AudioInstruction/get");
        Assert.Equal("audio/ogg", response.Content.Headers.ContentType?.MediaType);
        // Every Ogg stream begins with the four-byte OggS capture pattern.
        Assert.Equal("OggS"u8.ToArray(), (await response.Content.ReadAsByteArrayAsync())[..4]);
    }
}
