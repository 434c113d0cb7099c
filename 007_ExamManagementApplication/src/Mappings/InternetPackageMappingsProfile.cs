/*
 * Maps the domain internet and KIM package entities, plus the Kim model, onto the matching
 * contract models by property name alone.
 */
using AutoMapper;
using ExamManagement.Domain.Shared.Entities;
using FullPackage.Domain.Shared.Models;

namespace ExamManagement.Application.Mappings;

internal class InternetPackageMappingsProfile : Profile
{
    public InternetPackageMappingsProfile()
    {
        CreateMap<InternetPackage, Contracts.Models.InternetPackage>();
        CreateMap<KimPackage, Contracts.Models.KimPackage>();
        // The source Kim type is fully qualified because it comes from the FullPackage models, not
        // the domain entities.
        CreateMap<FullPackage.Domain.Shared.Models.Kim, Contracts.Models.Kim>();
    }
}
