/*
 * Defines the maps from package entities to shared models; for a PackageKim, the entity's Kim
 * property becomes the model's Data.
 */
using AutoMapper;
using Kim.Entities.Packages;

namespace FullPackage.Domain.Mappings;

class FullPackageMappingsProfile : Profile
{
    public FullPackageMappingsProfile()
    {
        CreateMap<FullPackageMetadata, Shared.Models.FullPackageMetadata>();

        CreateMap<PackageKim, Shared.Models.Kim>()
            .ForMember(d => d.FileName, o => o.MapFrom(s => s.FileName))
            .ForMember(d => d.Data, o => o.MapFrom(s => s.Kim));
    }
}
