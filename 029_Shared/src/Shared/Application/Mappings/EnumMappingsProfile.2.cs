/*
 * Maps EndExamReason between the infrastructure and contract enums in both directions through
 * ReverseMap.
 */
using AutoMapper;
using Kim.Common.Infrastructure.Enums;

namespace Shared.Application.Mappings
{
    internal class EnumMappingsProfile : Profile
    {
        public EnumMappingsProfile() : base()
        {
            CreateMap<EndExamReason, Contracts.Enums.EndExamReason>().ReverseMap();
        }
    }
}
