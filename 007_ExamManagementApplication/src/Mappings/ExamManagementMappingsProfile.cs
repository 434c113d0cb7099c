/*
 * Registers AutoMapper maps between domain entities and contract models for module types,
 * stations, exams, auditoriums and passports. Most members match by name, with a few explicit
 * sources for renamed or related fields.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Domain.Shared.Entities;

namespace ExamManagement.Application.Mappings;

internal class ExamManagementMappingsProfile : Profile
{
    public ExamManagementMappingsProfile()
    {
        CreateMap<Domain.Shared.Enums.ModuleType, Contracts.Enums.ModuleType>()
            .ReverseMap();

        CreateMap<Domain.Shared.Entities.Station, Contracts.Models.Station>()
            .ForMember(d => d.StationCode, o => o.MapFrom(s => s.Code))
            .ReverseMap();
        
        CreateMap<Domain.Shared.Entities.Exam, StationExam>();

        CreateMap<Domain.Shared.Entities.Auditorium, Contracts.Models.Auditorium>()
            .ForMember(d => d.ExamModuleId, o => o.MapFrom(s => s.ExamModuleId))
            .ForMember(d => d.Id, o => o.MapFrom(s => s.Id))
            .ForMember(d => d.Code, o => o.MapFrom(s => s.Code))
            .ForMember(d => d.IsReserve, o => o.MapFrom(s => s.ExamModule.IsReserve));

        CreateMap<Contracts.Models.StationExam, Domain.Shared.Entities.Exam>();

        CreateMap<Contracts.Models.PassportItem, Domain.Shared.Entities.Passport>()
            .ForAllMembers(o => o.Condition((src, dest, srcMember) => srcMember is not null));
        
        CreateMap<Domain.Shared.Entities.Passport, Contracts.Models.PassportItem>()
            .ForAllMembers(o => o.Condition((src, dest, srcMember) => srcMember is not null));
    }
}
