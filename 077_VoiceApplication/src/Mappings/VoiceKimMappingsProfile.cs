/*
 * Registers AutoMapper maps between the Kim integration, domain and contract types for KIM info,
 * voice records, record types and the KIM structure models. Members with the same name on both
 * sides map by convention, and the explicit member rules cover only the names that differ or must
 * be skipped.
 */
using AutoMapper;

namespace Voice.Application.Mappings;

internal class VoiceKimMappingsProfile : Profile
{
    public VoiceKimMappingsProfile()
    {
        
        CreateMap<Kim.Integrations.Enums.TaskType, Contracts.Enums.TaskType>();
        
        CreateMap<Domain.Shared.Models.VoiceKimInfo, Contracts.Models.VoiceKimInfo>().ReverseMap();
        // One-way map from the stored entity, unlike the reversible model map above; BrNumber
        // feeds RegNumber and VariantNumber feeds Variant because their names differ.
        CreateMap<Domain.Shared.Entities.VoiceKim, Contracts.Models.VoiceKimInfo>()
            .ForMember(d => d.KimNumber, o => o.MapFrom(s => s.KimNumber))
            .ForMember(d => d.RegNumber, o => o.MapFrom(s => s.BrNumber))
            .ForMember(d => d.Variant, o => o.MapFrom(s => s.VariantNumber));
        
        
        CreateMap<Contracts.Enums.RecordType, Domain.Shared.Enums.RecordType>().ReverseMap();
        
        // Files is ignored, so the mapped record leaves it unset and it must be filled separately.
        CreateMap<Contracts.Models.VoiceRecord, Domain.Shared.Entities.VoiceRecord>()
           .ForMember(d => d.Files, o => o.Ignore());

        
        //VoiceKimStructure
        CreateMap<Domain.Shared.Models.Kim.VoiceKimStructure, Contracts.Models.Kim.VoiceKimStructure>();
        CreateMap<Domain.Shared.Models.Kim.VoiceTaskStructure, Contracts.Models.Kim.VoiceTaskStructure>();
        CreateMap<Domain.Shared.Models.Kim.VoiceTaskItemStructure, Contracts.Models.Kim.VoiceTaskItemStructure>();
        CreateMap<Domain.Shared.Models.Kim.VoiceAnswerStructure, Contracts.Models.Kim.VoiceAnswerStructure>();
    }
}
