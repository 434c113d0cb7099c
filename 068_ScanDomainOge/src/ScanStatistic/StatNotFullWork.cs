/*
 * Counts incomplete works for one subject as the spread between the counts of the three blank
 * kinds that make up a work set. Staff sessions return 0. So do inputs that have no non-additional
 * item of the subject. The subject's blank set type picks which three kinds are compared.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.ScanStatistic;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Enums;

namespace Scan.Domain.Oge.ScanStatistic;

public class StatNotFullWork : Domain.ScanStatistic.StatNotFullWork
{
    public StatNotFullWork(StatParams statParams) : base(statParams) { }

    public override int Count(IEnumerable<IFilterable> items)
    {
        if (IsStaff())
            return 0;

        if (!items.Any() || items.All(b => b.SubjectCode != StatParams.Subject.SubjectCode ||
                                       b.BlankType == BlankBarcodeType.Additional))
            return 0;

        switch (StatParams.Subject.BlankSetType)
        {
            case BlankSetType.OgeOnly:
                {
                    var subjectItems = items.Where(b => b.SubjectCode == StatParams.Subject.SubjectCode).ToList();

                    var blankCount = subjectItems.Count(b => b.BlankType == BlankBarcodeType.Blank);
                    var protocolCount = subjectItems.Count(b => b.BlankType == BlankBarcodeType.Protocol);
                    var recordSheetCount = subjectItems.Count(b => b.BlankType == BlankBarcodeType.RecordSheet);

                    // For example, 10 blanks, 8 protocols and 9 record sheets give a max of 10
                    // minus a min of 8, so 2 works are counted as incomplete; equal counts give 0.
                    var minCount = new[] { blankCount, protocolCount, recordSheetCount }.Min();
                    var maxCount = new[] { blankCount, protocolCount, recordSheetCount }.Max();

                    return maxCount - minCount;
                }
            case BlankSetType.EgeOnly:
                {
                    var subjectItems = items.Where(b => b.SubjectCode == StatParams.Subject.SubjectCode).ToList();

                    // For the EgeOnly set, first-part blanks are compared with the protocol and
                    // record sheet counts instead. Additional items of the subject are counted in
                    // none of the three.
                    var blankCount = subjectItems.Count(b => b.BlankType == BlankBarcodeType.FirstPartAndAdditional);
                    var secondCount = subjectItems.Count(b => b.BlankType == BlankBarcodeType.Protocol);
                    var additionalCount = subjectItems.Count(b => b.BlankType == BlankBarcodeType.RecordSheet);

                    var minCount = new[] { blankCount, secondCount, additionalCount }.Min();
                    var maxCount = new[] { blankCount, secondCount, additionalCount }.Max();

                    return maxCount - minCount;
                }
            // Any other blank set type reports no incomplete works.
            default:
                return 0;
        }
    }
}
