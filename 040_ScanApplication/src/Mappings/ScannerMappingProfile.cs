/*
 * AutoMapper profile that converts between the exam-management Equipment contract and the scanner
 * model in both directions. Equipment to Scanner leaves Index untouched and turns the equipment
 * type flags into text. Scanner to Equipment always marks the result as a scanner and reuses the
 * scanner name for SysName.
 */
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Scan.Application.Contracts.Models;
using System;
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;

namespace Scan.Application.Mappings
{
    internal class ScannerMappingProfile : Profile
    {
        public ScannerMappingProfile()
        {
            CreateMap<ExamManagement.Application.Contracts.Models.Equipment, Scanner>()
                .ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.Vendor, o => o.MapFrom(s => s.Manufacture))
                .ForMember(d => d.Model, o => o.MapFrom(s => s.Model))
                .ForMember(d => d.Index, o => o.Ignore())
                .AfterMap((s, d) =>
                {
                    // The type is stored as text, with ", " passed as the separator for the
                    // descriptions of the set flags.
                    d.Type = s.EquipmentType.GetDescription(", ");
                });

            CreateMap<Scanner, ExamManagement.Application.Contracts.Models.Equipment>()
                .ForMember(d => d.EquipmentType, o => o.MapFrom(s => EquipmentType.Scanner))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.SysName, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.Manufacture, o => o.MapFrom(s => s.Vendor))
                .ForMember(d => d.Model, o => o.MapFrom(s => s.Model));
        }

    }
}
