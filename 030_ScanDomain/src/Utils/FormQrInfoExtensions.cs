/*
 * Groups form QR infos into sets using the set comparer, after first dropping nulls.
 */
namespace Scan.Domain.Utils;

public static class FormQrInfoExtensions
{
    public static List<List<FormQrInfo>> GropBySet(this IEnumerable<FormQrInfo> collection)
    {
        // GroupBy keeps the order in which each set first appears.
        return collection
            .Where(i => i != null)
            .GroupBy(
                i => i,
                i => i,
                new FormQrInfoBySetEqualityComparer())
            .Select(g => g.ToList())
            .ToList();
    }
}
