/*
 * Builds the filter for the log-form statistic: outside staff and test contexts it returns
 * EmptyPredicate. Otherwise it matches staff-typed blanks whose subtype is the log form for the
 * blank set type: ВедДоп, ВедПодАуд, or Вед by default.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Enums;

namespace Scan.Domain.ScanStatistic;

public class StatVed(StatParams statParams) : StatBase(statParams)
{
    protected override Func<IFilterable, bool> GetPredicate()
    {
        if (!IsStaff() && !IsTest())
        {
            return EmptyPredicate;
        }

        var vedType = StatParams.Subject.BlankSetType == BlankSetType.AdditionalStation
            ? FormStationCodes.ВедДоп
            : StatParams.Subject.BlankSetType == BlankSetType.PodAuditory
                ? FormStationCodes.ВедПодАуд
                : FormStationCodes.Вед;

        return s => s.BlankType == BlankBarcodeType.Staff && s.BlankSubType == vedType;
    }
}
