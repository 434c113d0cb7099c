/*
 * Registers AutoMapper conversions that turn exam, package and answer data into export report
 * models. Most maps rely on AutoMapper's name matching, with ForMember supplying members whose
 * source names differ or need conversion. Nested maps chain: a DataPackage's first auditorium goes
 * through the auditorium map, whose answer packages go through the answer map.
 */
using System;
using System.Linq;
using System.Globalization;
using AutoMapper;
using Data.Transfer.Enities;
using ExamManagement.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Export.CoverDocs;
using Kege.Application.Contracts.Models;
using Kege.Domain.Shared.Models.Export;
using Reports.Application.Models;
using ExamInfo = Kege.Domain.Shared.Models.Export.ExamInfo;

namespace Kege.Application.Mappings
{
    class ReportMappingsProfile : Profile
    {
        public ReportMappingsProfile()
        {
            // Three source types feed the same ExamInfo model, and each fills only the members
            // whose names it shares with it.
            CreateMap<Station, ExamInfo>();
            CreateMap<ExamModule, ExamInfo>();
            CreateMap<Auditorium, ExamInfo>()
                .ForMember(d  => d.AuditoriumCode, o => o.MapFrom(s => s.Code));

            CreateMap<InternetPackage, InternetPackageInfo>()
                .ForMember(d => d.FileName, o => o.MapFrom(s => s.FileName))
                .ForMember(d => d.PackageHash, o => o.MapFrom(s => s.PackageHash))
                .ForMember(d => d.LoadDate, o => o.MapFrom(s => s.LoadDate));

            CreateMap<CertPackage, CertPackageInfo>();

            // ExamDate must be a string of a two-digit day, a two-digit month and a four-digit
            // year joined by dots, and any other form makes ParseExact throw while mapping. Only
            // the first auditorium is carried over, and an empty list yields the default value.
            CreateMap<DataPackage, KegePackage>()
                .ForMember(d => d.ExamDate, o => o.MapFrom(s => 
                    DateTime.ParseExact(s.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture)))
                .ForMember(d => d.Auditorium, o => o.MapFrom(s => s.Auditorium.FirstOrDefault()))
                ;

            // Answers is filled by running each answer package through the AnswerPackage map
            // below.
            CreateMap<KegeAuditoryPackage, KegeAuditorium>()
                .ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.AuditoryCode))
                .ForMember(d => d.WorkCount, o => o.MapFrom(s => s.WorksCount))
                .ForMember(d => d.ParticipantCount, o => o.MapFrom(s => s.ParticipantCount))
                .ForMember(d => d.Answers, o => o.MapFrom(s => s.AnswerPackages));

            CreateMap<AnswerPackage, KegeAnswer>()
                .ForMember(d => d.ComputerNumber, o => o.MapFrom(s => s.ComputerNumber))
                .ForMember(d => d.FileName, o => o.MapFrom(s => s.FileName))
                .ForMember(d => d.AnswerCount, o => o.MapFrom(s => s.AnswersCount))
                .ForMember(d => d.CheckSum, o => o.MapFrom(s => s.CheckSum))
                .ForMember(d => d.Size, o => o.MapFrom(s => s.Size));

            CreateMap<PassportItem, Passport>();

            // by name, as the report entities' enum shares the names Success and Break
            CreateMap<Shared.Application.Contracts.Enums.EndExamReason, Kim.Common.Infrastructure.Enums.EndExamReason>()
                .ConvertUsing((s, _) => Enum.TryParse<Kim.Common.Infrastructure.Enums.EndExamReason>(s.ToString(), out var r) ? r : Kim.Common.Infrastructure.Enums.EndExamReason.NoReason);

            CreateMap<Kege.Application.Contracts.Models.KegeTechKim, Passport>()
                ;
        }
    }
}
