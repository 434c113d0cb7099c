/*
 * Maps exam-management station and exam-module models and scan session info into report models. It
 * also folds a list of per-type scan statistics into one auditorium row of counts.
 */
using AutoMapper;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models.Reports;
using Scan.Domain.Shared.Models.ScanStatistic;

namespace Scan.Application.Mappings;

internal class ReportMappingsProfile : Profile
{
    public ReportMappingsProfile()
    {
        CreateMap<ExamManagement.Application.Contracts.Models.Station, ExamInfo>();
        CreateMap<ExamManagement.Application.Contracts.Models.ExamModule, ExamInfo>()
            .ForMember(d => d.ExamModuleId, o => o.MapFrom(s => s.Id));
        CreateMap<Contracts.Models.ScanSessionInfo, ScanSessionInfo>();
        CreateMap<List<StatItem>, AuditoriumStatRow>()
            .AfterMap((s, d) =>
            {
                // Returns the actual count of the first item with the given type, or 0 when none
                // matches. For example, items {Answer1: 12} give A1 = 12 and Dop = 0, and a second
                // Answer1 item would be ignored.
                int Count(ScanStats stat) => s.FirstOrDefault(i => i.StatType == stat)?.ActualCount ?? 0;
                (d.Reg, d.A1, d.A2Sh1, d.A2Sh2, d.Dop) = (Count(ScanStats.Registration), Count(ScanStats.Answer1),
                    Count(ScanStats.Answer2Sh1), Count(ScanStats.Answer2Sh2), Count(ScanStats.Dop));
                (d.Mash18, d.Mash1202, d.Mash1204, d.Mash1302, d.Mash13031, d.Mash13033) = (Count(ScanStats.Mash18),
                    Count(ScanStats.Mash1202), Count(ScanStats.Mash1204), Count(ScanStats.Mash1302), Count(ScanStats.Mash13031), Count(ScanStats.Mash13033));
                (d.ShapePpe, d.ShapePpeOther, d.BadFormat) = (Count(ScanStats.ShapePpe), Count(ScanStats.ShapePpeOther), Count(ScanStats.BadFormat));
            });
    }
}
