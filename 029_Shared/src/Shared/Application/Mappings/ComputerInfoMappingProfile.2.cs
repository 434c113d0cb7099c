/*
 * Registers AutoMapper maps that turn UniqueMachineIdService's Linux system data into
 * ComputerInfo, and copy size, print-register and option types between service and contract models
 * by matching names. AutoMapper applies these maps once a configuration loads the profile.
 */
using AutoMapper;
using Kim.Common.Infrastructure.Entities;
using Shared.Application.Contracts.Models;
using System.Drawing;

namespace Shared.Application.Mappings
{
    class ComputerInfoMappingProfile : Profile
    {
        public ComputerInfoMappingProfile() : base()
        {
            CreateMap<UniqueMachineIdService.LinuxSystemData, ComputerInfo>()
                .ForMember(d => d.Processor, o => o.MapFrom(s => s.ProcessorInfo))
                .ForMember(d => d.Cores, o => o.MapFrom(s => s.Cores))
                .ForMember(d => d.CoresOS, o => o.MapFrom(s => s.Cores.GetValueOrDefault(0)))
                .ForMember(d => d.Os, o => o.MapFrom(s => $"{s.OsName} {s.OsVersion}".Trim()))
                .ForMember(d => d.Memory, o => o.MapFrom(s => s.MemTotal.GetValueOrDefault(0)))
                .ForMember(d => d.PhysicalMemoryFree, o => o.MapFrom(s => s.MemFree.GetValueOrDefault(0)))
                .ForMember(d => d.Architecture, o => o.MapFrom(s => s.Architecture))
                .ForMember(d => d.Resolution, o => o.MapFrom(s => s.ScreenResolution != null ? $"{s.ScreenResolution.Width}x{s.ScreenResolution.Height}" : null))
                .ForMember(d => d.ScreenWidth, o => o.MapFrom(s => s.ScreenResolution != null ? s.ScreenResolution.Width : 0))
                .ForMember(d => d.ScreenHeight, o => o.MapFrom(s => s.ScreenResolution != null ? s.ScreenResolution.Height : 0))
                .ForMember(d => d.MaxClockSpeed, o => o.MapFrom(s => s.CpuMHz.GetValueOrDefault(0)))
                .ForMember(d => d.CurrentClockSpeed, o => o.MapFrom(s => s.CpuMHz.GetValueOrDefault(0)));

            CreateMap<UniqueMachineIdService.LinuxSystemData, LinuxSystemData>();
            CreateMap<UniqueMachineIdService.Size, Size>();
            CreateMap<Contracts.Models.PrintRegisterArgument, UniqueMachineIdService.PrintRegisterArgument>();
            CreateMap<Contracts.Models.ApplicationOptions, UniqueMachineIdService.ApplicationOptions>();
        }
    }
}
