/*
 * Configures AutoMapper conversions for print requests: station contract models to StationInfo,
 * print status enums in both directions, and domain Dbo2 print requests to their contract form.
 * For the contract form, display text, the number list and action flags are filled in after the
 * members are mapped.
 */
using System.Linq;
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using Kim.Extension;
using PrintDbo.Application.Contracts.Enums;
using PrintDbo.Application.Contracts.Models;
using PrintDbo.Domain.Shared.Entities;
using PrintDbo.Domain.Shared.Models;

using DomainPrintDbo  = PrintDbo.Domain.Shared.Enums;
using ContractPrintDbo = PrintDbo.Application.Contracts.Enums;

namespace PrintDbo.Application.Mappings;

internal class PrintDboMappingsProfile : Profile
{
  public PrintDboMappingsProfile()
  {
    CreateMap<ExamManagement.Application.Contracts.Models.Station, StationInfo>();
    CreateMap<ContractPrintDbo.PrintStatus, DomainPrintDbo.PrintStatus>().ReverseMap(); 
    CreateMap<Domain.Shared.Entities.Dbo2PrintRequest, Contracts.Models.Dbo2PrintRequest>()
      .ForMember(d => d.IsStandardWaveType, o => o.MapFrom(s => s.Key.IsStandardWaveType))
      .AfterMap((s, d) =>
      {
        d.Type = s.BlankKind.GetDescription();
        d.Status = s.Status.GetDescription();
        d.Numbers = s.Numbers.Select(n => n.Number).ToList();
        // Confirmation is offered only while a request is Waiting. Rejection stays available in
        // every status except Rejected, so Waiting and any other status can still be rejected.
        d.CanConfirm = s.Status == DomainPrintDbo.PrintStatus.Waiting;
        d.CanReject = s.Status != DomainPrintDbo.PrintStatus.Rejected;
      });
  }
}
