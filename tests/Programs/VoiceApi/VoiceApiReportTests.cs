/*
 * Drives VoiceApi's report routes over HTTP on a started host, for the exam module returned by
 * ParticipantAsync, after exporting it and storing an audio input and an audio output device. Each
 * save route is checked by finding exactly one new file under the exam's reports folder and
 * reading it back: PDFs by their header, the act and the journal through the station's serializer.
 * The print routes are checked twice: first while no printer is saved, when they fail, then after
 * PrintStation saves one, when the printed job is captured.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Protocols;
using Kim.Serializer.Serializer;
using System.Text;
using Tests.Print;
using static Tests.Programs.VoiceApiHost;
using static Tests.Voice.VoiceStation;

namespace Tests.Programs;

/// <summary>VoiceApi's reports: the protocols (PDF, saved and printed), the readiness act and the journal of the station.</summary>
[Collection("cups")]
public class VoiceApiReportTests
{
    private const string Api = "/api/VoiceReports/";

    [Fact]
    public async Task Reports_AreSavedAndPrintedForTheExamAndItsParticipants()
    {
        using var host = Start();
        var c = host.Client;
        var id = await host.ParticipantAsync();
        await host.ExportAsync(id);
        foreach (var type in new[] { EquipmentType.AudioInput, EquipmentType.AudioOutput })
            await host.Exam.Get<IEquipmentService>().SaveEquipmentAsync(new Equipment { EquipmentType = type, Name = $"{type}", SysName = "hw:0", ChangeDate = DateTime.Now });
        var dir = Path.Combine(host.Exam.Dir, "reports");
        var q = $"examModuleId={id}&path={dir}";
        // Assert.Single makes every lookup demand exactly one match across all subfolders, so a
        // second file matching the same pattern fails the test.
        string Saved(string pattern) => Assert.Single(Directory.GetFiles(dir, pattern, SearchOption.AllDirectories));

        await c.Call("POST", $"{Api}saveProtoco0103?{q}");
        Assert.StartsWith("%PDF", File.ReadAllText(Saved("PROTOCOL_VOICE_GIA11_*.pdf"))[..4]);
        await c.Call("POST", $"{Api}saveProtocol?{q}&endExamReason=Standard");
        var protocol = Saved("PROTOCOL_VOICE_END_*.pdf");
        Assert.StartsWith("%PDF", File.ReadAllText(protocol)[..4]);
        // Removed so the Technical call below produces the only PROTOCOL_VOICE_END file again and
        // Saved can still find a single match.
        File.Delete(protocol);
        await c.Call("POST", $"{Api}saveProtocol?{q}&endExamReason=Technical");
        Assert.StartsWith("%PDF", File.ReadAllText(Saved("PROTOCOL_VOICE_END_*.pdf"))[..4]);

        var serializer = host.Exam.Get<IBSerializer>();
        await c.Call("POST", $"{Api}saveTechReadyAct?{q}");
        var act = await serializer.DeserializeAsync<ActVoiceReport>(File.ReadAllBytes(Saved("GIA11_ACTVOICEREPORT_*.dat")));
        Assert.Equal((77, 1234, 101, Subject), (act.RegionCode, act.StationCode, act.AuditoryCode, act.SubjectCode));
        Assert.StartsWith("ip_", act.FullPackageFileName);
        await c.Call("POST", $"{Api}saveJournal?{q}");
        var journal = await serializer.DeserializeAsync<ProtocolVoiceReport>(File.ReadAllBytes(Saved("GIA11_PROTOCOLVOICEREPORT_*.dat")));
        var participant = Assert.Single(journal.Participants);
        Assert.Equal((KimNumber, 1, "Mic", true), (participant.KimNumber, participant.RecordCount, participant.DeviceAudio, participant.IsSaveDrive));

        // Both print routes are expected to refuse with the same message until a printer is saved
        // on the exam station.
        Assert.Equal("Принтер не настроен", await c.Fails("POST", $"{Api}printProtoco0103?examModuleId={id}"));
        Assert.Equal("Принтер не настроен", await c.Fails("POST", $"{Api}printProtocol?examModuleId={id}&endExamReason=Standard"));
        await PrintStation.SavePrinterAsync(host.Exam);
        // PrintedAsync returns the bytes the print call sent, which are read as ASCII so the PDF
        // header can be found anywhere in the job.
        Assert.Contains("%PDF", Encoding.ASCII.GetString(await PrintStation.PrintedAsync(() => c.Call("POST", $"{Api}printProtoco0103?examModuleId={id}"))));
        Assert.Contains("%PDF", Encoding.ASCII.GetString(await PrintStation.PrintedAsync(() => c.Call("POST", $"{Api}printProtocol?examModuleId={id}&endExamReason=Standard"))));
    }
}
