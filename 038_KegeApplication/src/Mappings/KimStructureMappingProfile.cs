/*
 * AutoMapper profile that copies the stored answer-sheet structure, with its instructions, tasks,
 * answers and attachments, into the matching Kege contract models by property name. It also
 * projects a stored KegeKim onto KegeKimInfo.
 */
using AutoMapper;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using Kege.Domain.Shared.Entities;
using Kege.Domain.Shared.Models.Kim;

namespace Kege.Application.Mappings;

internal class KimStructureMappingProfile : Profile
{
    public KimStructureMappingProfile()
    {
        CreateMap<KimStructure, KegeKimStructure>();
        CreateMap<InstructionStructure, KegeInstructionStructure>();
        CreateMap<TaskStructure, KegeTaskStructure>();
        CreateMap<AnswerStructure, KegeAnswerProperty>();
        CreateMap<AttachmentStructure, KegeAttachmentStructure>();
        CreateMap<AnswerValue, KegeAnswerValue>();
        // Both AnswerValue and KegeAnswer are mapped onto the same KegeAnswerValue target.
        CreateMap<KegeAnswer, KegeAnswerValue>();

        // Id, BrNumber and VariantNumber are renamed to KegeKimId, RegNumber and Variant. Any
        // other like-named properties still map automatically.
        CreateMap<KegeKim, KegeKimInfo>()
            .ForMember(dest => dest.KegeKimId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.RegNumber, opt => opt.MapFrom(src => src.BrNumber))
            .ForMember(dest => dest.KimNumber, opt => opt.MapFrom(src => src.KimNumber))
            .ForMember(dest => dest.Variant, opt => opt.MapFrom(src => src.VariantNumber))
            .ForMember(dest => dest.AgreementDate, opt => opt.MapFrom(src => src.AgreementDate));
    }
}
