/*
 * Maps an auditorium exam record to its log entry, copying the source Id into
 * ScanAuditoriumExamId; other members map by name.
 */
using AutoMapper;
using Scan.Domain.Shared.Entities;

namespace Scan.Domain.Mappings;

internal class ScanAuditoriumExamMappingProfile : Profile
{
    public ScanAuditoriumExamMappingProfile()
    {
        CreateMap<ScanAuditoriumExam, ScanAuditoriumExamLog>()
            .ForMember(d => d.ScanAuditoriumExamId, o => o.MapFrom(s => s.Id));
    }
}
