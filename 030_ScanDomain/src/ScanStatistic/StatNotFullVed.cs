/*
 * For staff parameters only, finds form stickers of a Ved subtype whose QR-described sets lack
 * pages or have extra ones. It returns every scan whose Id belongs to such a set. The subtype
 * follows the subject's BlankSetType, and the overridable GetNotFullSet does the grouping and page
 * check.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scan.Domain.Utils;
using Scheduler.Core.Enums;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Смещенные комплекты из ведомости.
/// </summary>
public class StatNotFullVed(StatParams statParams) : StatBase(statParams)
{
    /// <inheritdoc />
    public override IEnumerable<IFilterable> Filter(IEnumerable<IFilterable> items)
    {
        if (!IsStaff()) 
            return Empty;

        // AttachDupl selects VedD, AttachCi selects VedCi, and any other set type selects Ved.
        var formStationCodes = StatParams.Subject.BlankSetType == BlankSetType.AttachDupl
            ? FormStationCodes.VedD
            : StatParams.Subject.BlankSetType == BlankSetType.AttachCi
                ? FormStationCodes.VedCi
                : FormStationCodes.Ved;

        return GetNotFullSet(items, BlankBarcodeType.FormSticker, formStationCodes).ToList();
    }

    /// <summary>
    /// Returns a new list, which is empty for null or empty input, for no matching stickers or for
    /// no sets.
    /// </summary>
    protected virtual IEnumerable<IFilterable> GetNotFullSet(IEnumerable<IFilterable> scans,
        BlankBarcodeType blankType, FormStationCodes blankSubType = FormStationCodes.Empty)
    {
        var ret = new List<IFilterable>();
        if (scans == null || !scans.Any())
            return ret;

        var vedList = scans.Where(v => v.BlankType.HasFlag(blankType) &&
                                       v.BlankSubType == blankSubType &&
                                       !string.IsNullOrEmpty(v.QrCode)).ToList();

        if (!vedList.Any())
            return ret;

        //разобрать все QrCodes списка на полные сеты и добавить в ret
        var formQrInfoSets = vedList.Select(d => FormQrInfo.Parse(d.Id, d.QrCode)).GropBySet();
        if (!formQrInfoSets.Any())
            return ret;

        foreach (var formQrInfoSet in formQrInfoSets)
        {
            // The first entry's FullPageCount gives the expected pages 1..N. The set's distinct
            // page numbers, once sorted, must equal them exactly. With N = 3, pages 1, 2, 2, 3
            // pass and are skipped, while 1, 3 or 1, 2, 3, 4 are kept.
            var formCountInSet = formQrInfoSet.First().FullPageCount;
            var checkSetKeys = new List<int>();
            for (var i = 0; i < formCountInSet; i++)
            {
                checkSetKeys.Add(i + 1);
            }

            var setKeys = formQrInfoSet.Select(p => p.PageNo).Distinct().ToList();
            setKeys.Sort();

            if (checkSetKeys.SequenceEqual(setKeys))
            {
                //не смещеный комплект, пропустить
                continue;
            }

            var checkExistsIdList = formQrInfoSet.Select(s => s.Key).ToList();
            if (checkExistsIdList.Any())
            {
                // Adds matching scans from the whole input, not just from the filtered stickers.
                ret.AddRange(scans.Where(d => checkExistsIdList.Contains(d.Id)));
            }
        }

        return ret;
    }
}
