/*
 * Maps checklist entities to contract checklist items and converts the item type enum between
 * domain and contract in both directions.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Domain.Shared.Entities;
using Kim.Extension;

namespace ExamManagement.Application.Mappings;

internal class ChecklistMappingsProfile : Profile
{
    public ChecklistMappingsProfile()
    {
        CreateMap<Domain.Shared.Enums.ChecklistItemType, ChecklistItemType>().ReverseMap();

        CreateMap<Checklist, ChecklistItem>()
            .ForMember(d => d.Id, o => o.MapFrom(s => s.Id))
            .ForMember(d => d.ItemType, o => o.MapFrom(s => s.ChecklistItemType))
            .ForMember(d => d.Completed, o => o.MapFrom(s => s.Completed))
            .AfterMap((s, d) => { d.Name = d.ItemType.GetDescription(); });
    }
}
