/*
 * Orders scans and keeps a blank next to the blank it names as its next one. Sort starts from the
 * Order values, then moves each referenced blank to just after the blank that points to it, and
 * flags blanks whose next or previous blank cannot be found. UpdateNotFoundNextBlank checks the
 * link against the current list position, and ChangeSequence writes the list position back into
 * Order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Extensions;
using Scan.Domain.Shared.Contracts.Sorting;
using Scan.Domain.Shared.Entities;

namespace Scan.Domain.Services.Sorting;

internal class SortingService : ISortingService
{
    public List<ScanMetadata> Sort(List<ScanMetadata> scans)
    {
        scans = scans.OrderBy(s => s.Order).ToList();
        // The loop runs over a snapshot of the blanks ordered by BlankType, so moving scans inside
        // scans does not disturb it. Each blank is looked up again by Id to get its object.
        foreach (var blank in scans
                     .Where(s => BlankBarcodeType.Blank.HasFlag(s.BlankType))
                     .Select(s => new { s.Id, s.BlankType, s.NextBlankEan13 })
                     .OrderBy(i => i.BlankType)
                     .ToList())
        {
            var current = scans.First(s => s.Id == blank.Id);

            if (BlankBarcodeType.A1.HasFlag(current.BlankType))
            {
                // An A1 blank is flagged when no other scan names its EAN-13 as its next blank;
                // this match ignores case.
                var notFoundPreviousBlank = !scans.Any(s => s.Id != blank.Id && !string.IsNullOrEmpty(s.NextBlankEan13) &&
                                                            string.Equals(s.NextBlankEan13,
                                                                current.GetEan13(),
                                                                StringComparison.InvariantCultureIgnoreCase));
                current.NotFoundPreviousBlank = notFoundPreviousBlank;
            }
            
            if (!string.IsNullOrEmpty(blank.NextBlankEan13))
            {
                var definedBlank = scans
                    .FirstOrDefault(s => s.Id != blank.Id
                                         && string.Equals(blank.NextBlankEan13.Trim(), s.GetEan13()));

                // When the referenced blank is missing, the scan is flagged and left in place.
                if (definedBlank == null)
                {
                    current.NotFoundNextBlank = true;
                    continue;
                }

                current.NotFoundNextBlank = false;

                var bottomIndex = scans.IndexOf(definedBlank);
                var topIndex = scans.FindIndex(s => s.Id == blank.Id);

                // Already directly after the current blank, so nothing moves.
                if (bottomIndex == topIndex + 1)
                {
                    continue;
                }

                // If the referenced blank sits above, removing it shifts the current blank up by
                // one, so topIndex is already the slot right after it. Example: top 4 and bottom 1
                // puts the current blank at 3 and the moved one at 4; top 2 and bottom 5 puts the
                // moved one at 3.
                var newIndex = bottomIndex < topIndex ? topIndex : topIndex + 1;
                scans.Remove(definedBlank);
                scans.Insert(newIndex, definedBlank);
            }
        }

        return scans;
    }

    /// <summary>
    /// Only the immediately following scan counts as the next blank here, unlike Sort, which
    /// searches the whole list. Non-blank scans and scans marked with the AttachedFilesJune format
    /// flag are left as they are.
    /// </summary>
    public void UpdateNotFoundNextBlank(IEnumerable<ScanMetadata> scans)
    {
        var current = scans.ToList();

        foreach (var blank in current)
        {
            if (!BlankBarcodeType.Blank.HasFlag(blank.BlankType)
                || blank.BadFormatType.HasFlag(BadFormatType.AttachedFilesJune))
                continue;

            if (string.IsNullOrEmpty(blank.NextBlankEan13))
            {
                blank.NotFoundNextBlank = false;
                continue;
            }
            
            var i = current.IndexOf(blank);
            // The last scan has no follower, so a named next blank counts as not found.
            if (i == current.Count - 1)
            {
                blank.NotFoundNextBlank = true;
                continue;
            }
            
            var nextBlank = current[i + 1];
            if (!string.Equals(blank.NextBlankEan13.Trim(), nextBlank.GetEan13(), StringComparison.InvariantCulture))
            {
                blank.NotFoundNextBlank = true;
            }
            else
            {
                blank.NotFoundNextBlank = false;
            }
        }
    }

    /// <summary>
    /// Numbers scans 1, 2, 3 and so on in enumeration order, replacing any earlier Order values.
    /// </summary>
    public void ChangeSequence(IEnumerable<ScanMetadata> scans)
    {
        var order = 1;
        foreach (var scan in scans)
        {
            scan.Order = order++;
        }
    }
}
