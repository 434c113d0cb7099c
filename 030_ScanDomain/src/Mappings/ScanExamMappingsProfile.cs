/*
 * Defines AutoMapper maps into ScanExamInfo from two sources. A ScanAuditoriumExam supplies the
 * auditorium code, and it supplies the module type, subject code and exam date through its
 * Auditorium, ExamModule and Exam chain. A Station supplies the region code and the station code.
 * Members without a rule are filled by AutoMapper's name matching.
 */
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Models;
using ExamManagement.Domain.Shared.Entities;
using AutoMapper;
using ExamManagement.Domain.Shared.Enums;


namespace Scan.Domain.Mappings;
internal class ScanExamMappingsProfile : Profile
{
    public ScanExamMappingsProfile()
    {
        CreateMap<ScanAuditoriumExam, ScanExamInfo>()
            .ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.Auditorium.Code))
            .ForMember(d => d.ModuleType, o => o.MapFrom(s => s.Auditorium.ExamModule.ModuleType))
            .ForMember(d => d.SubjectCode, o => o.MapFrom(s => s.Auditorium.ExamModule.Exam.SubjectCode))
            .ForMember(d => d.ExamDate, o => o.MapFrom(s => s.Auditorium.ExamModule.Exam.ExamDate));

        CreateMap<ExamManagement.Domain.Shared.Entities.Station, ScanExamInfo>()
            .ForMember(d => d.RegionCode, o => o.MapFrom(s => s.RegionCode))
            .ForMember(d => d.StationCode, o => o.MapFrom(s => s.Code));
    }
}
