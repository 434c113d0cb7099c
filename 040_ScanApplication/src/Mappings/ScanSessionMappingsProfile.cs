/*
 * Registers AutoMapper maps that turn a scan session into the protocol's session info, with each
 * of its images becoming a barcode entry. The time range fields are renamed, the red cut-off flag
 * is always set to true, and the driver type and error fields are left unset for the caller.
 */
using AutoMapper;
using Kim.ProtocolEntities.Items;
using Scan.Application.Contracts.Models;
using ScanSessionInfo = Kim.ProtocolEntities.Items.ScanSessionInfo;
using Scan.Domain.Shared.Enums;

namespace Scan.Application.Mappings
{
    /// <summary>
    /// Профиль AutoMapper для преобразования сущностей выполнения
    /// распознавания нескольких штрихкодов с изображения при вводе работ.
    /// </summary>
    internal class ScanSessionMappingsProfile: Profile
    {
        /// <summary>
        /// Создает профиль AutoMapper для преобразования сущностей выполнения
        /// распознавания штрихкодов с изображения при вводе работ.
        /// </summary>
        public ScanSessionMappingsProfile()
        {
            // After member mapping, the auditory code text is derived from the numeric code: the
            // staff value gives "Штаб", the test value gives "TestScan", and any other value gives
            // its decimal digits.
            CreateMap<ScanSession, ScanSessionInfo>()
                .ForMember(d => d.BeginScan, o => o.MapFrom(s => s.StartDateTime))
                .ForMember(d => d.EndScan, o => o.MapFrom(s => s.EndDateTime))
                .ForMember(d => d.ScannerName, o => o.MapFrom(s => s.ScannerName))
                .ForMember(d => d.Barcodes, o => o.MapFrom(s => s.Images))
                .ForMember(d => d.IsCutOfRedModeOn, o => o.MapFrom(s => true))
                .ForMember(d => d.DriverType, o => o.Ignore())
                .ForMember(d => d.Error, o => o.Ignore())
                .ForMember(d => d.HasError, o => o.Ignore())
                .AfterMap((s, d) => d.AuditoryCode = s.AuditoriumCode == (int)AuditoriumCodes.Staff ? "Штаб" :
                                                        (s.AuditoriumCode == (int)AuditoriumCodes.Test ? "TestScan": $"{s.AuditoriumCode}"));

            // The Barcodes member above relies on this map to convert each image. Members not
            // configured here map by matching names.
            CreateMap<ImageInfo, BarcodeInfo>()
                .ForMember(d => d.EanCode, o => o.MapFrom(s => s.Ean13))
                .ForMember(d => d.ProcessMilliseconds, o => o.MapFrom(s => s.TimeOfProcessing));
        }
    }
}
