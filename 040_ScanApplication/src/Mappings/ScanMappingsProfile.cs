/*
 * AutoMapper profile that converts scan entities to and from their contract models. Incoming
 * scanned images become domain ScanMetadata, and each image feeds both the processed file and the
 * original file. Outgoing metadata, sessions and image info get derived fields: a blank name,
 * warning text, a session end time and a fixed scan type.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Extensions;
using System.Linq;

namespace Scan.Application.Mappings
{
    internal class ScanMappingsProfile : Profile
    {
        public ScanMappingsProfile()
        {
            // Properties with matching names map by convention; only renamed or derived members
            // are listed, and EanWasChanged is true whenever any EAN change date was recorded.
            CreateMap<ScanMetadata, Contracts.Models.ScanMetadata>()
                .ForMember(d => d.Type, o => o.MapFrom(s => s.BlankType))
                .ForMember(d => d.SubType, o => o.MapFrom(s => s.BlankSubType))
                .ForMember(d => d.EanWasChanged, o => o.MapFrom(s => s.EanChangeDate.HasValue))
                .AfterMap((s, d) =>
                {
                    d.BlankName = s.GetBlankName();
                    d.BadFormat = GetWarnings(s);
                });

            CreateMap<ScanFile, Contracts.Models.ScanFile>();

            // ScanFile and OriginalScanFile both map from the whole image, so they depend on the
            // two ScannedImage maps below, which pick Data and OriginalData.
            CreateMap<Contracts.Models.ScannedImage, ScanMetadata>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.ScanId))
                .ForMember(d => d.ScanFile, o => o.MapFrom(s => s))
                .ForMember(d => d.OriginalScanFile, o => o.MapFrom(s => s));

            CreateMap<Contracts.Models.ScannedImage, ScanFile>()
                .ForMember(d => d.Data, o => o.MapFrom(s => s.Data));

            CreateMap<Contracts.Models.ScannedImage, OriginalScanFile>()
                .ForMember(d => d.Data, o => o.MapFrom(s => s.OriginalData));

            CreateMap<AuditoriumExam, ScanAuditoriumExam>();

            CreateMap<ScanSession, Contracts.Models.ScanSession>()
                .ForMember(d => d.ScannerName, o => o.MapFrom(s => s.ScannerName))
                .ForMember(d => d.StartDateTime, o => o.MapFrom(s => s.Start))
                .ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.AuditoriumExam.Auditorium.Code))
                .ForMember(d => d.Images, o => o.MapFrom(s => s.Scans))
                .AfterMap((s, d) =>
                {
                    // An explicit End wins; an open session falls back to the latest ScanTime
                    // among its scans.
                    if (s.End.HasValue)
                        d.EndDateTime = s.End.Value;
                    else
                        d.EndDateTime = s.Scans.MaxBy(i => i.ScanTime)?.ScanTime;
                });

            CreateMap<ScanMetadata, Contracts.Models.ImageInfo>()
                .ForMember(d => d.QrCode, o => o.MapFrom(s => s.QrCode))
                .ForMember(d => d.Ean13, o => o.MapFrom(s => s.Ean13))
                .ForMember(d => d.ProcessedDateTime, o => o.MapFrom(s => s.ScanTime))
                .ForMember(d => d.TimeOfProcessing, o => o.MapFrom(s => s.TimeOfProcessing))
                .AfterMap((s, d) =>
                {
                    // Every ImageInfo produced here gets the same ScanType, whatever the source.
                    d.ScanType = "SANE";
                });
        }

        /// <summary>
        /// Keeps only the seven listed flags, so any other BadFormatType bits never produce text.
        /// For example, Size plus one unlisted flag yields only the Size description.
        /// </summary>
        private string GetWarnings(ScanMetadata scan)
        {
            var type = scan.BadFormatType &
                (BadFormatType.DpiOrResolutionInPixels | BadFormatType.Size |
                BadFormatType.NotColored | BadFormatType.BadScan |
                BadFormatType.ColorIncorrect | BadFormatType.BadQualityChroma |
                BadFormatType.BadQualityDust);

            // Nothing left after masking gives an empty string; otherwise the flag descriptions
            // come back with a line break passed as the separator.
            return type == BadFormatType.None ? string.Empty : type.GetDescription(System.Environment.NewLine);
        }
    }
}
