/*
 * Registers two-way AutoMapper maps between the contract and domain equipment enum and equipment
 * model, with members matched by name.
 */
using AutoMapper;

namespace ExamManagement.Application.Mappings;

internal class EquipmentMappingsProfile : Profile
{
    public EquipmentMappingsProfile()
    {
        CreateMap<Contracts.Enums.EquipmentType, Domain.Shared.Enums.EquipmentType>()
            .ReverseMap();

        CreateMap<Contracts.Models.Equipment, Domain.Shared.Entities.Equipment>()
            .ReverseMap();
    }
}
