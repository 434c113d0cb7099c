/*
 * Selects auditorium form blanks, but only when the auditorium code is the staff one; for any
 * other code nothing matches. An item must be a form blank whose subtype is among the auditory
 * forms of the subject's blank set type.
 */
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scan.Domain.Utils;

namespace Scan.Domain.ScanStatistic;

public class StatAuditoriumForms : StatBase
{
    public StatAuditoriumForms(StatParams statParams) : base(statParams)
    {
    }

    protected override Func<IFilterable, bool> GetPredicate()
    {
        if (!IsStaff())
            return EmptyPredicate;

        // Computed once here, so every item tested by the returned lambda shares the same list.
        var audForms = BlankTypeConverter.GetAuditoryForms(StatParams.Subject.BlankSetType);

        return s =>
            Kim.Common.Infrastructure.Enums.BlankBarcodeType.Form.HasFlag(s.BlankType) &&
            audForms.Any(st => st == s.BlankSubType);
    }
}
