/*
 * Builds the filter for this statistic: it returns EmptyPredicate when IsStaff holds, or when
 * IsTest holds and scanning is not in the auditorium. Otherwise it matches blanks whose type is
 * among the NotStaffType flags and whose subtype is not an auditory form of the subject's blank
 * set.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scan.Domain.Utils;

namespace Scan.Domain.ScanStatistic;

public class StatStaffForms(StatParams statParams) : StatBase(statParams)
{
    protected override Func<IFilterable, bool> GetPredicate()
    {
        if (IsStaff())
        {
            return EmptyPredicate;
        }
        if (IsTest() && !StatParams.ScanInAuditory)
        {
            return EmptyPredicate;
        }

        var audForms = BlankTypeConverter.GetAuditoryForms(StatParams.Subject.BlankSetType);
        return s => BlankBarcodeType.NotStaffType.HasFlag(s.BlankType) && audForms.All(st => st != s.BlankSubType);
    }
}
