/*
 * Maps the infrastructure EndExamReason enum to the contracts EndExamReason and back.
 */
using AutoMapper;
using Kim.Common.Infrastructure.Enums;

namespace Shared.Application.Mappings
{
    internal class EnumMappingsProfile : Profile
    {
        public EnumMappingsProfile()
        {
            CreateMap<EndExamReason, Contracts.Enums.EndExamReason>().ReverseMap();
        }
    }
}
