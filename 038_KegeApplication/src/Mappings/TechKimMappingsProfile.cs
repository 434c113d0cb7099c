/*
 * Maps the domain KegeTechKim entity to its contracts model and back by matching member names.
 */
using AutoMapper;
using Kege.Domain.Shared.Entities;

namespace Kege.Application.Mappings
{
    class TechKimMappingsProfile : Profile
    {
        public TechKimMappingsProfile()
        {
            CreateMap<KegeTechKim, Kege.Application.Contracts.Models.KegeTechKim>().ReverseMap();
        }
    }
}
