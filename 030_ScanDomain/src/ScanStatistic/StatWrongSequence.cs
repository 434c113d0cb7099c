/*
 * Outside the staff context, matches items with the subject's code whose next or previous blank
 * was not found; in the staff context it returns EmptyPredicate.
 */
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

public class StatWrongSequence(StatParams statParams) : StatBase(statParams)
{
    protected override Func<IFilterable, bool> GetPredicate()
    {
        if (!IsStaff())
        {
            return s => s.SubjectCode == StatParams.Subject.SubjectCode && (s.NotFoundNextBlank || s.NotFoundPreviousBlank);
        }

        return EmptyPredicate;
    }
}
