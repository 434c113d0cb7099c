/*
 * Exercises VoiceApi's recorder routes through VoiceApiHost.Record, which posts a form the way the
 * browser does. The first test saves a KIM-number recording and two takes of task 1, checks that
 * one answer is listed and served as Ogg, that invalid audio is refused without adding a record,
 * and that clearExamData removes everything. The second sends chunks out of order, converts the
 * joined recording on request, and checks the refusals for a chunk gap, an unsafe file name and an
 * unknown record id.
 */
using System.Net;
using Voice.Application.Contracts.Models.Kim;
using static Tests.Programs.VoiceApiHost;
using static Tests.Voice.VoiceStation;

namespace Tests.Programs;

/// <summary>VoiceApi's recordings: saved whole or in chunks, converted to ogg, listed, downloaded and cleared.</summary>
public class VoiceApiRecordTests
{
    private const string Api = "/api/VoiceRecorder/";

    [Fact]
    public async Task Record_IsSavedWithItsOggReplacedPerTaskAndCleared()
    {
        using var host = Start();
        var c = host.Client;
        var id = await host.ParticipantAsync();
        var q = $"examModuleId={id}&kimNumber={KimNumber}";
        // Before any KimNumber recording exists, the route answers 204.
        await c.Call("GET", $"{Api}getKimNumber?{q}", status: HttpStatusCode.NoContent);

        await c.Record("save", id, 0, Webm(), type: "KimNumber");
        await c.Record("save", id, 1, Webm());
        // A second save of the same task replaces the first, so only one answer is listed.
        await c.Record("save", id, 1, Webm(660));
        // The list holds answers only; the task 0 KimNumber recording is not included.
        var answer = Assert.Single(await c.Call<List<VoiceKimRecord>>("GET", $"{Api}getList?{q}"));
        using (var ogg = await c.PostAsync($"{Api}getRecord?recordId={answer.Id}", null))
        {
            // The download is named .ogg although a webm was uploaded.
            Assert.Equal($"{KimNumber}_1.ogg", ogg.Content.Headers.ContentDisposition!.FileNameStar);
            Assert.True(IsOgg(await ogg.Content.ReadAsByteArrayAsync()));
        }
        Assert.Equal(0, (await c.Call<VoiceKimRecord>("GET", $"{Api}getKimNumberRecInfo?{q}")).TaskNumber);
        Assert.True(IsOgg((await c.Call<global::Shared.Application.Contracts.Models.File>("GET", $"{Api}getKimNumber?{q}")).Data));

        // Three bytes are not valid audio, so the save is refused with a 400 and this exact text.
        Assert.Equal($"Произошла ошибка при сохранении записи номера номера КИМ {KimNumber}",
            await c.Record("save", id, 2, [1, 2, 3], status: HttpStatusCode.BadRequest));
        // The refused save added no record.
        Assert.Single(await c.Call<List<VoiceKimRecord>>("GET", $"{Api}getList?{q}"));

        await c.Call("POST", $"{KimApi}clearExamData?examModuleId={id}");
        Assert.Equal("[]", await c.Call("GET", $"{Api}getList?{q}"));
        // After the exam data is cleared, the old record id answers 204.
        await c.Call("POST", $"{Api}getRecord?recordId={answer.Id}", status: HttpStatusCode.NoContent);
    }

    [Fact]
    public async Task RecordChunks_AreJoinedByIndexAndConvertedOnRequest()
    {
        using var host = Start();
        var c = host.Client;
        var id = await host.ParticipantAsync();
        var webm = Webm();

        // Chunk 1, the tail from byte 1000, is sent first and not marked last; chunk 0 with the
        // head then closes the recording.
        await c.Record("saveChunks?isLastChunk=false", id, 1, webm[1000..], chunk: 1);
        await c.Record("saveChunks?isLastChunk=true", id, 1, webm[..1000], chunk: 0);
        var record = Assert.Single(await c.Call<List<VoiceKimRecord>>("GET", $"{Api}getList?examModuleId={id}&kimNumber={KimNumber}"));
        // Chunked recordings are converted only on request; after this call the record is served
        // as Ogg.
        await c.Call("POST", $"{KimApi}convertToOgg?recordId={record.Id}");
        Assert.True(IsOgg(await (await c.PostAsync($"{Api}getRecord?recordId={record.Id}", null)).Content.ReadAsByteArrayAsync()));

        await c.Record("saveChunks?isLastChunk=false", id, 2, webm);
        // Task 2 received only chunk 0, so a last chunk with index 2 leaves a gap and is refused.
        Assert.StartsWith("Ошибка целостности записи чанков", await c.Record("saveChunks?isLastChunk=true", id, 2, webm, chunk: 2, status: HttpStatusCode.BadRequest));
        // A file name with a path part is refused before anything is stored.
        Assert.StartsWith("Некорректное имя файла записи", await c.Record("saveChunks?isLastChunk=true", id, 3, webm, fileName: "../x", status: HttpStatusCode.BadRequest));
        Assert.Contains("Database Error: Исходный WebM файл не найден", await c.Fails("POST", $"{KimApi}convertToOgg?recordId={Guid.NewGuid()}"));
        // Only the task 1 recording remains, because none of the refused task 2 and 3 saves
        // created a record.
        Assert.Single(await c.Call<List<VoiceKimRecord>>("GET", $"{Api}getList?examModuleId={id}&kimNumber={KimNumber}"));
    }
}
