/*
 * AutoMapper maps between scan-room entities and their contract models. The room code lives on the
 * linked Auditorium, and the printed count is named PrintedSetCount on the entity.
 */
using AutoMapper;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Enums;

namespace Scan.Application.Mappings;

internal class ScanAuditoriumMappingsProfile : Profile
{
    public ScanAuditoriumMappingsProfile()
    {
        CreateMap<ScanAuditoriumExam, Contracts.Models.ScanAuditorium>()
            .ForMember(d => d.Code, o => o.MapFrom(s => s.Auditorium.Code))
            .ForMember(d => d.Printed, o => o.MapFrom(s => s.PrintedSetCount));

        // Id, Auditorium and ExportTime are ignored, so mapping a model onto a stored room keeps
        // its key, its auditorium link and its export time. SaveAsync writes the code onto the
        // auditorium itself.
        CreateMap<Contracts.Models.ScanAuditorium, ScanAuditoriumExam>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.Auditorium, o => o.Ignore())
            .ForMember(d => d.ExportTime, o => o.Ignore())
            .ForMember(d => d.PrintedSetCount, o => o.MapFrom(s => s.Printed));

        // The Id of a log item is the room's id, not the id of the log row.
        CreateMap<ScanAuditoriumExamLog, Contracts.Models.ScanAuditoriumLog>()
            .ForMember(d => d.Id, o => o.MapFrom(s => s.ScanAuditoriumExamId))
            .ForMember(d => d.Code, o => o.MapFrom(s => s.ScanAuditoriumExam.Auditorium.Code))
            .ForMember(d => d.Printed, o => o.MapFrom(s => s.PrintedSetCount));

        // Under ProjectTo these expressions run in the query. A null code becomes 0, each work
        // count sums ActualCount of its stat type, and HasScans needs at least one scan that is
        // not deleted.
        CreateMap<ScanAuditoriumExam, Contracts.Models.ScanAuditoriumListItem>()
            .ForMember(d => d.Code, o => o.MapFrom(s => s.Auditorium.Code ?? 0))
            .ForMember(d => d.IsStaff, o => o.MapFrom(s => s.Auditorium.Code == (int)AuditoriumCodes.Staff))
            .ForMember(d => d.Printed, o => o.MapFrom(s => s.PrintedSetCount))
            .ForMember(d => d.ExportDateTime, o => o.MapFrom(s => s.ExportTime))
            .ForMember(d => d.HasScans, o => o.MapFrom(s => s.ScanSessions.Any(ss => ss.Scans.Any(i => !i.IsDeleted))))
            .ForMember(d => d.WorkCount, o => o.MapFrom(s => s.StatItems.Where(i => i.StatType == ScanStats.FullWorks).Sum(i => i.ActualCount)))
            .ForMember(d => d.NotFullWorkCount, o => o.MapFrom(s => s.StatItems.Where(i => i.StatType == ScanStats.NotFullWorks).Sum(i => i.ActualCount)))
            .ForMember(d => d.BlankStats, o => o.Ignore());
    }
}
