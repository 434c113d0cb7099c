using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Protocols;
using Kim.Serializer.Serializer;
using Shared.Application.Contracts.Enums;
using Voice.Application.Contracts.Services;
using static Tests.Voice.VoiceStation;

namespace Tests.Voice;

/// <summary>VoiceApi's reports: the protocols (PDF), the readiness act and the journal of the station.</summary>
public class VoiceReportTests
{
    [Fact]
    public async Task Reports_AreSavedForTheExamAndItsParticipants()
    {
        using var voice = new VoiceStation();
        var id = await voice.LoadedModuleAsync();
        await VoiceExportTests.ExportAsync(voice, id);
        var equipment = voice.Get<IEquipmentService>();
        foreach (var type in new[] { EquipmentType.AudioInput, EquipmentType.AudioOutput })
            await equipment.SaveEquipmentAsync(new Equipment { EquipmentType = type, Name = $"{type}", SysName = "hw:0", ChangeDate = DateTime.Now });
        var reports = voice.Get<IReportService>();
        var dir = Path.Combine(voice.Exam.Dir, "reports");
        string Saved(string pattern) => Assert.Single(Directory.GetFiles(dir, pattern, SearchOption.AllDirectories));

        await reports.SaveProtocol0103Async(id, dir);
        Assert.StartsWith("%PDF", File.ReadAllText(Saved("PROTOCOL_VOICE_GIA11_*.pdf"))[..4]);
        await reports.SaveEndExamProtocolAsync(id, EndExamReason.Standard, dir);
        var protocol = Saved("PROTOCOL_VOICE_END_*.pdf");
        Assert.StartsWith("%PDF", File.ReadAllText(protocol)[..4]);
        File.Delete(protocol);
        await reports.SaveEndExamProtocolAsync(id, EndExamReason.Technical, dir);
        Assert.StartsWith("%PDF", File.ReadAllText(Saved("PROTOCOL_VOICE_END_*.pdf"))[..4]);

        var serializer = voice.Get<IBSerializer>();
        await reports.SaveTechReadyActAsync(id, dir);
        var act = await serializer.DeserializeAsync<ActVoiceReport>(File.ReadAllBytes(Saved("GIA11_ACTVOICEREPORT_*.dat")));
        Assert.Equal((77, 1234, 101, Subject), (act.RegionCode, act.StationCode, act.AuditoryCode, act.SubjectCode));
        Assert.StartsWith("ip_", act.FullPackageFileName);
        await reports.SaveJournalAsync(id, dir);
        var journal = await serializer.DeserializeAsync<ProtocolVoiceReport>(File.ReadAllBytes(Saved("GIA11_PROTOCOLVOICEREPORT_*.dat")));
        var participant = Assert.Single(journal.Participants);
        Assert.Equal((KimNumber, 1, "Mic", true), (participant.KimNumber, participant.RecordCount, participant.DeviceAudio, participant.IsSaveDrive));

        var noPrinter = await Assert.ThrowsAsync<InvalidOperationException>(() => reports.PrintProtocol0103Async(id));
        Assert.Equal("Принтер не настроен", noPrinter.Message);
    }
}
