/*
 * Converts form station codes into the matching scan statistic kind through an AutoMapper type
 * converter, so mapping a code yields a nullable ScanStats.
 */
using AutoMapper;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Mappings;

internal class FormTypeToScanStatMappingProfile : Profile
{
    public FormTypeToScanStatMappingProfile()
    {
        CreateMap<FormStationCodes, ScanStats?>().ConvertUsing<FormStationCodesToScanStatsConverter>();
    }
}

internal class FormStationCodesToScanStatsConverter : ITypeConverter<FormStationCodes, ScanStats?>
{
    public ScanStats? Convert(FormStationCodes source, ScanStats? destination, ResolutionContext context)
    {
        // Nine codes map one to one; any other code, such as Ауд, falls to default, which for
        // ScanStats? is null rather than the enum's zero value.
        return source switch
        {
            FormStationCodes.ШтампПерв   => new ScanStats?(ScanStats.Bo1Stamp),
            FormStationCodes.ШтампВтор   => ScanStats.Bo2Stamp,
            FormStationCodes.Зап         => ScanStats.RegStation,
            FormStationCodes.ЗапДоп      => ScanStats.RegStationDopPack,
            FormStationCodes.ЗапПодАуд   => ScanStats.RegStationPod,
            FormStationCodes.Вед         => ScanStats.LogStation,
            FormStationCodes.ВедДоп      => ScanStats.LogStationDopPack,
            FormStationCodes.ВедПодАуд   => ScanStats.LogStationPod,
            FormStationCodes.ОтчетОрг    => ScanStats.OrgReport,
            _                            => default
        };
    }
}
