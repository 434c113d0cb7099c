/*
 * Maps the domain VoiceTechKim to the contracts VoiceTechKim and, through ReverseMap, back again.
 */
using AutoMapper;
using Voice.Application.Contracts.Models;

namespace Voice.Application.Mappings;

internal class TechKimMappingsProfile : Profile
{
    public TechKimMappingsProfile()
    {
        CreateMap<Domain.Shared.Entities.VoiceTechKim, VoiceTechKim>().ReverseMap();
    }
}
