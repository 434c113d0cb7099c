using AutoMapper;
using Kim.Entities.Entity;
using Kim.Integrations.KimInterface;
using Voice.Domain.Shared.Models.Kim;

namespace Voice.Domain.Mappings;

/// <summary>
/// A KIM's XML metadata and audio files as the readers hand them on.
/// </summary>
internal class KimMappingsProfile : Profile
{
    public KimMappingsProfile()
    {
        CreateMap<VoiceKimMetaData, VoiceKimStructure>();
        CreateMap<VoiceTaskMetaData, VoiceTaskStructure>();
        CreateMap<VoiceTaskItemMetaData, VoiceTaskItemStructure>();
        CreateMap<VoiceAnswerMetaData, VoiceAnswerStructure>();
        CreateMap<IVoiceKimWav, KimAudio>();
        CreateMap<VoiceKimWav, KimAudio>();
    }
}
