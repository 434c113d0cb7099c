/*
 * AutoMapper profile that converts registered-software records between the stored entity, the
 * application model, the protocol item and a report row. On the model side languages are a list of
 * DTOs. On the protocol side they are one enum value with the languages' bits OR-ed together, so
 * the maps pack and unpack that value. Type, register and language display names come from
 * GetDescription on the enum values.
 */
using AutoMapper;
using Kege.Application.Contracts.Models.Software;
using Kege.Domain.Shared.Entities;
using Kim.Extension;
using Kim.ProtocolEntities.Enums;

namespace Kege.Application.Mappings
{
    internal class KegeSoftwareMappingProfile : Profile
    {
        public KegeSoftwareMappingProfile()
        {
            // The language list is folded into one value with bitwise OR, starting from 0. For
            // example, languages valued 1 and 4 give 5. A null list yields 0.
            CreateMap<RegisteredSoftware, Kim.ProtocolEntities.Items.RegisteredSoftware>()
                .ForMember(dest => dest.ProgrammingLanguage, opt => opt.MapFrom(s => s.ProgrammingLanguages != null
                    ? s.ProgrammingLanguages.Select(l => l.Language).Aggregate((ProgrammingLanguage)0, (current, lang) => (ProgrammingLanguage)((int)current | (int)lang))
                    : (ProgrammingLanguage)0
                ));

            // Languages are ignored by the member mapping and rebuilt in AfterMap from the
            // entity's own collection. An empty collection gives null rather than an empty list.
            CreateMap<KegeRegisteredSoftware, RegisteredSoftware>()
                .ForMember(dest => dest.ProgrammingLanguages, opt => opt.Ignore())
                .AfterMap((s, d) =>
                {
                    d.SoftwareTypeName = s.SoftwareType.GetDescription();
                    d.RegisterTypeName = s.RegisterType.GetDescription();
                    d.ProgrammingLanguages = s.ProgrammingLanguages.Count != 0
                        ? s.ProgrammingLanguages.Select(lang => new ProgramLanguageDto
                        {
                            Language = lang.ProgrammingLanguage,
                            LanguageName = lang.ProgrammingLanguage.GetDescription()
                        }).ToList()
                        : null;
                });

            // Id is forced to 0 because the protocol item carries no database key.
            CreateMap<Kim.ProtocolEntities.Items.RegisteredSoftware, RegisteredSoftware>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(s => 0))
                .AfterMap((s, d) =>
                {
                    d.SoftwareTypeName = s.SoftwareType.GetDescription();
                    d.RegisterTypeName = s.RegisterType.GetDescription();
                    // A value of 0 means no languages and gives null. Otherwise the combined
                    // value's ToString output is split on commas, and each trimmed name is parsed
                    // back into a single language with its description.
                    d.ProgrammingLanguages = s.ProgrammingLanguage != 0
                        ? s.ProgrammingLanguage.ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(lang =>
                        {
                            var language = Enum.Parse<ProgrammingLanguage>(lang.Trim());
                            return new ProgramLanguageDto
                            {
                                Language = language,
                                LanguageName = language.GetDescription()
                            };
                        }).ToList()
                        : null;
                });

            // The report shows languages as one comma-separated string of display names, or "--"
            // when the list is null or empty.
            CreateMap<RegisteredSoftware, SoftwareForReport>()
                .ForMember(dest => dest.ProgrammingLanguages, opt => opt.MapFrom(src =>
                    src.ProgrammingLanguages != null && src.ProgrammingLanguages.Any()
                        ? string.Join(", ", src.ProgrammingLanguages.Select(pl => pl.LanguageName))
                        : "--"));
        }
    }
}
