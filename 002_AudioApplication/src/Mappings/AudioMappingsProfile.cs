/*
 * Sets up the AutoMapper conversions between the audio module's device and file models and the
 * exam-management Equipment model. Audio devices are stored as generic equipment tagged with the
 * audio type, and the conversion back fills in a default volume.
 */
using Audio.Domain.Shared.Models;
using ExamManagement.Application.Contracts.Enums;
using AutoMapper;

namespace Audio.Application.Mappings;

using AudioDevice = Audio.Application.Contracts.Models.AudioDevice;
using Equipment = ExamManagement.Application.Contracts.Models.Equipment;

class AudioMappingsProfile : Profile
{
    public AudioMappingsProfile()
    {
        // EquipmentType comes from a constant rather than the source, so every mapped device is
        // saved as an AudioDevice.
        CreateMap<AudioDevice, Equipment>()
            .ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
            .ForMember(d => d.SysName, o => o.MapFrom(s => s.SysName))
            .ForMember(d => d.EquipmentType, o => o.MapFrom(s => EquipmentType.AudioDevice))
            .ForMember(d => d.Volume, o => o.MapFrom(s => s.Volume));

        // A stored equipment record with no volume comes back as 1.0; a stored 0.4 stays 0.4.
        CreateMap<Equipment, AudioDevice>()
            .ForMember(d => d.Volume, o => o.MapFrom(s => 
                (s.Volume ?? 1.0)));

        CreateMap<OggFile, Contracts.Models.OggFile>();
    }
}
