/*
 * Lets AutoMapper convert the recognition module's result into the application contract's
 * RecognitionResult type.
 */
using AutoMapper;
using RecognitionModule.Features.Recognition.Models;

namespace Recognition.Application.Mappings;

internal class RecognitionMappingsProfile : Profile
{
    public RecognitionMappingsProfile()
    {
        CreateMap<RecognitionResult, Contracts.Models.RecognitionResult>();
    }
}
