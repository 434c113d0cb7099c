/*
 * Lets AutoMapper turn Playback entities into PlaybackInfo results by matching member names.
 */
using Audio.Application.Contracts.Models;
using Audio.Domain.Shared.Entities;
using AutoMapper;

namespace Audio.Application.Mappings;

class PlaybackMappingsProfile : Profile
{
    public PlaybackMappingsProfile()
    {
        CreateMap<Playback, PlaybackInfo>();
    }
}
