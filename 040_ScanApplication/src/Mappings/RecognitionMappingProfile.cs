/*
 * Maps the recognition service's result types into the domain recognition models. Fields, their
 * symbols and fragments each have their own map, so the nested collections convert element by
 * element.
 */
using AutoMapper;
using RecognitionApi;

namespace Scan.Application.Mappings;

internal class RecognitionMappingProfile : Profile
{
    public RecognitionMappingProfile()
    {
        CreateMap<RecognitionResult, Domain.Shared.Models.Recognition.RecognitionResult>()
            .ForMember(d => d.Fields, o => o.MapFrom(s => s.Fields))
            .ForMember(d => d.Fragments, o => o.MapFrom(s => s.Fragments));

        CreateMap<RecognizeField, Domain.Shared.Models.Recognition.RecognizeField>()
            .ForMember(d => d.Symbols, o => o.MapFrom(s => s.Symbols));
        CreateMap<RecognizeSymbol, Domain.Shared.Models.Recognition.RecognizeSymbol>();
        CreateMap<Fragment, Domain.Shared.Models.Recognition.RecognitionFragment>();
    }
}
