/*
 * Registers AutoMapper maps that turn Dbo2 key DTOs into domain keys. IsStandartWaveType and
 * Dbo2NumbersDto feed differently named members, and the second map converts each number.
 */
using AutoMapper;
using Kim.Common.Infrastructure.Dbo2;
using PrintDbo.Domain.Shared.Entities;

namespace PrintDbo.Application.Mappings;

internal class KeyMappingsProfile : Profile
{
  public KeyMappingsProfile()
  {
    CreateMap<Dbo2KeyDto, Dbo2Key>()
      .ForMember(d => d.IsStandardWaveType, o => o.MapFrom(s => s.IsStandartWaveType))
      .ForMember(d => d.Dbo2Numbers, o => o.MapFrom(s => s.Dbo2NumbersDto));

    CreateMap<Dbo2NumbersDto, Dbo2Number>();
  }
}
