/*
 * Collects the parts of a ProtocolVoiceReport through chained Add calls, each storing its argument
 * in one field and returning the same builder. Build then copies those fields into a new report.
 * The exam info supplies the codes, date, position and station version, and the participants are
 * turned into protocol participants by the injected AutoMapper mapper. Each Add overwrites what an
 * earlier call stored, and Build resets nothing, so one instance builds the same report again
 * until its parts are changed.
 */
using System.Collections.Generic;
using AutoMapper;
using Kim.Common.Infrastructure.Entities;
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities.Enums;
using Kim.ProtocolEntities.Items;
using Kim.ProtocolEntities.Protocols;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Services.ReportBuilders;

namespace Voice.Domain.Services.ReportBuilders;

/// <summary>
/// The exam journal of the voice station: the exam, the computer and each participant's
/// recordings. Build needs AddExamInfo; a missing key upload date gives DateTime.MinValue.
/// </summary>
internal class JournalBuilder(IMapper mapper) : IJournalBuilder
{
    private string _appVersion;
    private string _audioDevice;
    private ComputerInfo _computerInfo;
    private string _computerUniqueHash;
    private string _computerUniqueValue;
    private EndExamReason _endExamReason;
    private ExamInfo _examInfo;
    private KeyUploadInfo _keyUploadInfo;
    /// <summary>
    /// Starts as an empty list, so a Build without AddParticipants maps no participants;
    /// AddParticipants stores the caller's list reference, so later changes to that list show up in
    /// the next Build.
    /// </summary>
    private List<ParticipantWork> _participants = new();

    public IJournalBuilder AddAppVersion(string appVersion) { _appVersion = appVersion; return this; }
    public IJournalBuilder AddExamInfo(ExamInfo examInfo) { _examInfo = examInfo; return this; }
    public IJournalBuilder AddEndExamReason(EndExamReason endExamReason) { _endExamReason = endExamReason; return this; }
    public IJournalBuilder AddComputerInfo(ComputerInfo computerInfo) { _computerInfo = computerInfo; return this; }
    public IJournalBuilder AddAudioDevice(string audioDevice) { _audioDevice = audioDevice; return this; }
    public IJournalBuilder AddComputerUniqueHash(string computerUniqueHash) { _computerUniqueHash = computerUniqueHash; return this; }
    public IJournalBuilder AddComputerUniqueValue(string computerUniqueHashValue) { _computerUniqueValue = computerUniqueHashValue; return this; }
    public IJournalBuilder AddKeyUploadInfo(KeyUploadInfo keyUploadInfo) { _keyUploadInfo = keyUploadInfo; return this; }
    public IJournalBuilder AddParticipants(List<ParticipantWork> participants) { _participants = participants; return this; }

    /// <summary>
    /// AuditoryCode falls back to 0 when the exam has no auditorium code, and Place pads the
    /// computer number to three digits, so 7 gives "007"; StationVersion is PIA when IsOvz is set
    /// and PK otherwise.
    /// </summary>
    public ProtocolVoiceReport Build() => new()
    {
        RegionCode = _examInfo.RegionCode,
        StationCode = _examInfo.StationCode,
        SubjectCode = _examInfo.SubjectCode,
        SubjectName = _examInfo.SubjectName,
        ExamDate = _examInfo.ExamDate,
        AuditoryCode = _examInfo.AuditoriumCode ?? 0,
        PositionNumber = _examInfo.ComputerNumber,
        IsReserve = _examInfo.IsReserve,
        ExamType = _examInfo.ExamType,
        StationVersion = _examInfo.IsOvz ? StationVersion.PIA : StationVersion.PK,
        Place = $"{_examInfo.ComputerNumber:000}",
        SoftVersion = _appVersion,
        ComputerInfo = _computerInfo,
        ComputerUniqueHash = _computerUniqueHash,
        ComputerUniqueValue = _computerUniqueValue,
        AudioDevice = _audioDevice,
        KeyUploadDate = _keyUploadInfo?.UploadDate ?? DateTime.MinValue,
        Reason = _endExamReason,
        Participants = mapper.Map<List<Participant>>(_participants)
    };
}
