/*
 * Registers AutoMapper maps that turn the barcode reader's Status into the domain BarcodeStatus,
 * and a reader result over Rgba32 pixels into a Barcode; the Status member map relies on the enum
 * map.
 */
using AutoMapper;
using BarcodeReader.ImageSharp;
using Scan.Domain.Shared.Models;
using SixLabors.ImageSharp.PixelFormats;
using BarcodeStatus = Scan.Domain.Shared.Enums.BarcodeStatus;

namespace Scan.Domain.Mappings;

internal class EnumMappingsProfiles : Profile
{
    public EnumMappingsProfiles()
    {
        CreateMap<Status, BarcodeStatus>();
        CreateMap<BarcodeResult<Rgba32>, Barcode>()
            .ForMember(d => d.Status, o => o.MapFrom(s => s.Status))
            .ForMember(d => d.Value,  o => o.MapFrom(s => s.Value));
    }
}
