/*
 * Teaches AutoMapper to turn a validator message into a check result item, taking the numeric code
 * from the message type and the text from the message's string form.
 */
using AutoMapper;
using SymmetricKeys.Domain.Shared.Models;
using Kim.ValidationMessage;

namespace SymmetricKeys.Domain.Mappings;

internal class KimValidatorMappingsProfile : Profile
{
    public KimValidatorMappingsProfile()
    {
        CreateMap<KimValidatorMessage, SymmetricKeyCheckResultItem>()
            .ForMember(d => d.Code, o => o.Ignore())
            .ForMember(d => d.Message, o => o.Ignore())
            .AfterMap((s, d) =>
            {
                d.Code = (int)s.MessageType;
                d.Message = s.ToString();
            });
    }
}
