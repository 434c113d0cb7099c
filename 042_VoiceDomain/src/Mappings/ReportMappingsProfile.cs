/*
 * Defines AutoMapper maps that turn stored voice exam data into report models and then into
 * protocol items, plus system and passport data for the report. A VoiceKim becomes a
 * ParticipantWork whose Answers come from its answer-type voice records, and that ParticipantWork
 * then becomes a protocol Participant. The nested Answers and Records collections are only filled
 * because the VoiceRecord to Answer and Answer to Record maps are also registered here. Linux
 * system data gets defaults for missing values.
 */
using AutoMapper;
using Voice.Domain.Shared.Entities;
using Voice.Domain.Shared.Enums;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Export;
using LinuxSystemData = Shared.Application.Contracts.Models.LinuxSystemData;
using Answer = Voice.Domain.Shared.Models.Export.Answer;
using PassportItem = ExamManagement.Application.Contracts.Models.PassportItem;
using System.Linq;
using System.Text.RegularExpressions;

namespace Voice.Domain.Mappings;

/// <summary>
/// Профиль автомаппинга для процесса формирования отчетов
/// </summary>
internal class ReportMappingsProfile : Profile
{
    /// <summary>
    /// Конструктор профиля
    /// </summary>
    public ReportMappingsProfile()
    {
        // IsSaved is true exactly when SaveDateTime has a value. Answers keeps only records of
        // type RecordType.Answer, so any other record type never reaches the report.
        CreateMap<VoiceKim, ParticipantWork>()
            .ForMember(d => d.BrNumber, o => o.MapFrom(s => s.BrNumber))
            .ForMember(d => d.KimNumber, o => o.MapFrom(s => s.KimNumber))
            .ForMember(d => d.BgMelodyVolume, o => o.MapFrom(s => s.BackgroundMelodyVolume))
            .ForMember(d => d.SpeakerVolume, o => o.MapFrom(s => s.SpeakerVolume))
            .ForMember(d => d.AudioInputDeviceName, o => o.MapFrom(s => s.AudioInDeviceName))
            .ForMember(d => d.CreateDateTime, o => o.MapFrom(s => s.CreateDateTime))
            .ForMember(d => d.BeginExamDateTime, o => o.MapFrom(s => s.BeginExamDateTime))
            .ForMember(d => d.EndExamDateTime, o => o.MapFrom(s => s.EndExamDateTime))
            .ForMember(d => d.IsSaved, o => o.MapFrom(s => s.SaveDateTime.HasValue))
            .ForMember(d => d.SaveDateTime, o => o.MapFrom(s => s.SaveDateTime))
            .ForMember(d => d.Answers, o => o.MapFrom(s => s.VoiceRecords
                .Where(r => r.RecordType == RecordType.Answer)))
            .AfterMap((s, d) =>
            {
                // Runs after member mapping and counts with the same filter as Answers, so
                // RecordCount equals the number of mapped answers.
                d.RecordCount = s.VoiceRecords.Count(r => r.RecordType == RecordType.Answer);
                if (!string.IsNullOrEmpty(s.BackgroundMelodyFileName))
                {
                    // Takes the first run of digits in the file name; for example "melody12.mp3"
                    // gives 12 and "a1b2" gives 1.
                    Match match = Regex.Match(s.BackgroundMelodyFileName, @"\d+");
                    // A name with no digits gives melody number 0.
                    d.BgMelodyNo = match.Success ? int.Parse(match.Value) : 0;
                }
                else
                {
                    // A null or empty file name also gives melody number 0.
                    d.BgMelodyNo = 0;
                }
            });

        // KimNumber is read through the VoiceKim navigation property, so each record needs its
        // parent loaded when mapped.
        CreateMap<VoiceRecord, Answer>()
            .ForMember(d => d.KimNumber, o => o.MapFrom(s => s.VoiceKim.KimNumber))
            .ForMember(d => d.StartRecord, o => o.MapFrom(s => s.StartTime))
            .ForMember(d => d.EndRecord, o => o.MapFrom(s => s.EndTime));

        // Records is built from Answers through the Answer to Record map below.
        CreateMap<ParticipantWork, Kim.ProtocolEntities.Items.Participant>()
            .ForMember(d => d.KimNumber, o => o.MapFrom(s => s.KimNumber))
            .ForMember(d => d.RecordCount, o => o.MapFrom(s => s.RecordCount))
            .ForMember(d => d.Melody, o => o.MapFrom(s => s.BgMelodyNo))
            .ForMember(d => d.VolumeMelody, o => o.MapFrom(s => s.BgMelodyVolume))
            .ForMember(d => d.VolumeKim, o => o.MapFrom(s => s.SpeakerVolume))
            .ForMember(d => d.DeviceAudio, o => o.MapFrom(s => s.AudioInputDeviceName))
            .ForMember(d => d.DateTimeInputRegisterNumber, o => o.MapFrom(s => s.CreateDateTime))
            .ForMember(d => d.DateTimeBeginExam, o => o.MapFrom(s => s.BeginExamDateTime))
            .ForMember(d => d.DateTimeCompleteExam, o => o.MapFrom(s => s.EndExamDateTime))
            .ForMember(d => d.IsSaveDrive, o => o.MapFrom(s => s.IsSaved))
            .ForMember(d => d.Records, o => o.MapFrom(s => s.Answers));

        CreateMap<Answer, Kim.ProtocolEntities.Items.Record>()
            .ForMember(d => d.Number, o => o.MapFrom(s => s.KimNumber))
            .ForMember(d => d.StartRecord, o => o.MapFrom(s => s.StartRecord))
            .AfterMap((s, d) =>
            {
                // Duration is stored as the ToString form of EndRecord minus StartRecord, computed
                // after the other members are set.
                d.Duration = (s.EndRecord - s.StartRecord).ToString();
            });

        // Null or empty inputs become 0 or an empty string. CpuGHz divides MHz by 1000 with two
        // decimals, so 2400 gives "2.40" under the current culture, while 0 gives plain "0".
        CreateMap<LinuxSystemData, ComputerInfo>()
            .ForMember(d => d.ProcessorInfo, o => o.MapFrom(s => string.IsNullOrEmpty(s.ProcessorInfo) ? string.Empty : s.ProcessorInfo))
            .ForMember(d => d.MemFree, o => o.MapFrom(s => s.MemFree ?? 0))
            .ForMember(d => d.MemTotal, o => o.MapFrom(s => s.MemTotal ?? 0))
            .ForMember(d => d.Cores, o => o.MapFrom(s => s.Cores ?? 0))
            .ForMember(d => d.OsName, o => o.MapFrom(s => s.OsName ?? string.Empty))
            .ForMember(d => d.CpuGHz, o => o.MapFrom(s => s.CpuMHz == 0 ? "0" : string.Format("{0:F2}", s.CpuMHz / 1000.0)));

        // Members are matched by name only.
        CreateMap<PassportItem, Passport>();

        // BackGroundMylody is mapped explicitly because its name differs from the source's
        // BackGroundMelody.
        CreateMap<Passport, Kim.ProtocolEntities.Items.Passport>()
            .ForMember(d => d.BackGroundMylody, o => o.MapFrom(s => s.BackGroundMelody));
    }
}
