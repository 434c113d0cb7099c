/*
 * Registers AutoMapper maps: the domain File copies onto the contracts File by matching member
 * names, and VoiceKim's background melody file name and volume fill BackgroundMelodySettings.
 */
using AutoMapper;
using Voice.Application.Contracts.Models;
using Voice.Domain.Shared.Entities;
using File = Voice.Domain.Shared.Models.File;

namespace Voice.Application.Mappings;

internal class BackgroundMelodyMappingProfile : Profile
{
    public BackgroundMelodyMappingProfile()
    {
        CreateMap<File, Shared.Application.Contracts.Models.File>();

        CreateMap<VoiceKim, BackgroundMelodySettings>()
            .ForMember(d => d.FileName, o => o.MapFrom(s => s.BackgroundMelodyFileName))
            .ForMember(d => d.Volume, o => o.MapFrom(s => s.BackgroundMelodyVolume));
    }
}
