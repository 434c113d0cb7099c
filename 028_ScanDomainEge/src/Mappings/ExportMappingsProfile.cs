/*
 * Registers AutoMapper maps: ExamInfo fills PackageMetadata by matching members, and an Auditorium
 * fills its Auditorium member.
 */
using AutoMapper;
using Scan.Domain.Shared.Models.Export;

namespace Scan.Domain.Ege.Mappings;

internal class ExportMappingsProfile : Profile
{
    public ExportMappingsProfile()
    {
        CreateMap<ExamInfo, PackageMetadata>();
        CreateMap<Auditorium, PackageMetadata>()
            .ForMember(d => d.Auditorium, o => o.MapFrom(s => s));
    }
}
