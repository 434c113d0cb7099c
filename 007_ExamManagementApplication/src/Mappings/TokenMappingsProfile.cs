/*
 * Maps the token file domain entity to and from two contract shapes: the full TokenFile model and
 * the TokenFileInfo model.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Mappings;

internal class TokenMappingsProfile : Profile
{
    public TokenMappingsProfile()
    {
        // ReverseMap also produces the contract-to-entity map.
        CreateMap<Domain.Shared.Entities.TokenFile, Contracts.Models.TokenFile>()
            .ForMember(d => d.RegionCode, o =>
            {
                o.MapFrom(s => s.RegionCode);
            })
            .ForMember(d=>d.StationCode, o =>
            {
                o.MapFrom(s => s.StationCode);
            })
            .ReverseMap();
        // This second target relies only on matching member names, in both directions.
        CreateMap<Domain.Shared.Entities.TokenFile, TokenFileInfo>()
            .ReverseMap();
    }
}
