/*
 * Configures AutoMapper maps that turn exam, package, certificate and recorded-answer data into
 * report and export models. Most maps copy members by matching names, and ForMember covers fields
 * whose names differ. The DataPackage maps nest: a DataPackage picks one auditorium, and that
 * auditorium's answers go through the AnswerItem map. The VoiceKim to Work map builds each answer
 * through the VoiceRecord to Answer map and then sorts the answers.
 */
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using Data.Transfer.Enities;
using ExamManagement.Application.Contracts.Models;
using Voice.Application.Extensions;
using Voice.Domain.Shared.Entities;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Models.Report;
using VoiceAnswer = Voice.Domain.Shared.Models.VoiceAnswer;
using Answer = Voice.Domain.Shared.Models.Report.Answer;
using VoiceAuditorium = Voice.Domain.Shared.Models.VoiceAuditorium;

namespace Voice.Application.Mappings;

[ExcludeFromCodeCoverage]
internal class ReportMappingsProfile : Profile
{
    public ReportMappingsProfile()
    {
        CreateMap<Station, ExamInfo>();
        CreateMap<ExamModule, ExamInfo>();
        CreateMap<Auditorium, ExamInfo>()
            .ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.Code));

        CreateMap<InternetPackage, InternetPackageInfo>()
            .ForMember(d => d.FileName, o => o.MapFrom(s => s.FileName))
            .ForMember(d => d.PackageHash, o => o.MapFrom(s => s.PackageHash))
            .ForMember(d => d.LoadDate, o => o.MapFrom(s => s.LoadDate));

        CreateMap<CertPackage, CertPackageInfo>();
        CreateMap<Crypto.Application.Contracts.Models.TokenCertificate, Kim.ProtocolEntities.Acts.CertificateInfo>();

        #region DataPackage

        CreateMap<DataPackage, VoicePackage>()
            .ForMember(d => d.ExamDate, o => o.MapFrom(s => s.GetExamDate()))
            .ForMember(d => d.Auditorium,
                o => o.MapFrom(s => s.Auditorium.OfType<VoiceAuditoryPackage>().FirstOrDefault()));

        CreateMap<VoiceAuditoryPackage, VoiceAuditorium>()
            .ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.AuditoryCode))
            .ForMember(d => d.WorkCount, o => o.MapFrom(s => s.WorksCount))
            .ForMember(d => d.ParticipantCount, o => o.MapFrom(s => s.ParticipantCount))
            .ForMember(d => d.Answers, o => o.MapFrom(s => s.Answers));

        CreateMap<AnswerItem, VoiceAnswer>()
            .ForMember(d => d.Order, o => o.MapFrom(s => s.Number))
            .ForMember(d => d.Length, o => o.MapFrom(s => s.Size))
            .ForMember(d => d.KimNumber, o => o.MapFrom(s => s.KimNumber));

        #endregion

        CreateMap<VoiceKim, Work>()
            .ForMember(d => d.Answers, o => o.MapFrom(s => s.VoiceRecords))
            .AfterMap((s, d) => d.Answers = d.Answers.OrderBy(a => a.TaskNumber).ToList());

        CreateMap<VoiceRecord, Answer>()
            .ForMember(d => d.TaskNumber, o => o.MapFrom(s => s.TaskNumber))
            .ForMember(d => d.StartTime, o => o.MapFrom(s => s.StartTime))
            .AfterMap((s, d) =>
            {
                // Only the first OggFile counts, and when there is none the size falls back to 0.
                var voiceFile = s.Files.OfType<OggFile>().FirstOrDefault();
                var recordFileSize = voiceFile?.Data.Length ?? 0;

                // For KimNumber 12 and TaskNumber 3 this gives 12_3.audio.
                d.FileName = $"{s.VoiceKim.KimNumber}_{s.TaskNumber}.audio";
                // Formats the elapsed time as minutes:seconds, so 95 seconds gives 01:35.
                d.Duration = $"{s.EndTime - s.StartTime:mm\\:ss}";
                // Converts bytes to mebibytes rounded to two decimals: 1,572,864 bytes gives 1.5.
                d.Size = Math.Round(recordFileSize / 1024.0 / 1024.0, 2);
            });
        
        CreateMap<Application.Contracts.Models.VoiceTechKim, Domain.Shared.Models.Passport>();
    }
}
