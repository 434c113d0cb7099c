using AutoMapper;
using Scan.Domain.Shared.Models.Reports;

namespace Scan.Application.Mappings;

internal class ReportMappingsProfile : Profile
{
    public ReportMappingsProfile()
    {
        CreateMap<ExamManagement.Application.Contracts.Models.Station, ExamInfo>();
        CreateMap<ExamManagement.Application.Contracts.Models.ExamModule, ExamInfo>()
            .ForMember(d => d.ExamModuleId, o => o.MapFrom(s => s.Id));
        CreateMap<Contracts.Models.ScanSessionInfo, ScanSessionInfo>();
    }
}
