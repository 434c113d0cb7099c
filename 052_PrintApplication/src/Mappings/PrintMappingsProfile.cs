/*
 * AutoMapper profile that converts between printer DTOs, stored equipment records, test-print
 * records and KIM print entities. Most maps copy matching members. Explicit rules cover the
 * members whose names differ, the printer equipment type, and the accepting-jobs flag read from a
 * printer's option list.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using Print.Application.Contracts.Enums;
using Print.Application.Contracts.Models;
using System;
using TestPrint = Print.Domain.Shared.Entities.TestPrint;

namespace Print.Application.Mappings
{
    internal class PrintMappingsProfile : Profile
    {
        public PrintMappingsProfile()
        {
            // Every PrinterDto saved this way becomes printer equipment, whatever the source
            // holds, and its InstanceName is kept in SysName.
            CreateMap<PrinterDto, Equipment>()
                .ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.SysName, o => o.MapFrom(s => s.InstanceName))
                .ForMember(d => d.EquipmentType, o => o.MapFrom(s => EquipmentType.Printer));
            // Reverses the stored form: SysName goes back into InstanceName.
            CreateMap<Equipment, PrinterDto>()
                .ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.InstanceName, o => o.MapFrom(s => s.SysName));
            CreateMap<Equipment, Printer>();
            CreateMap<PrintKimInfo, TestPrint>().ReverseMap();
            CreateMap<Contracts.Enums.PrintKimStatus, Domain.Shared.Enums.PrintKimStatus>().ReverseMap();
            CreateMap<KimPrintItem, Domain.Shared.Entities.KimPrint>()
                .ForMember(d => d.Status, o => o.MapFrom(s => s.Status))
                .ReverseMap();

            // The entity's KimPrints collection is exposed to callers as UsedKims.
            CreateMap<Domain.Shared.Entities.PrintKimRequest, PrintKimRequest>()
                .ForMember(d => d.UsedKims, o=>o.MapFrom(s=> s.KimPrints));
            CreateMap<Domain.Shared.Entities.KimPrint, KimPrintInfo>();
            CreateMap<PrinterInfo, PrinterDto>()
                .ForMember(d => d.InstanceName, o => o.MapFrom(s => s.Instance))
                .AfterMap((s, d) =>
                {
                    // The option name is matched exactly. AcceptingJobs is true only when that
                    // option exists and its value is the exact string "true". A missing option, or
                    // a value such as "TRUE", gives false.
                    var printerAcc = s.PrinterOptions.FirstOrDefault(o => o.Name.Equals("printer-is-accepting-jobs"));
                    d.AcceptingJobs = printerAcc?.Value == "true";
                });
        }
    }
}
