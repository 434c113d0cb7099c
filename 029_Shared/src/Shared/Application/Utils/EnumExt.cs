/*
 * Splits a flags enum value into its set single-bit members; for example, Read=1, Write=2 and
 * ReadWrite=3 with flags 3 yields Read and Write.
 */
namespace Shared.Application.Utils;

public static class EnumExt
{
    public static IEnumerable<T> ToList<T>(this T flags) where T : Enum
    {
        foreach (Enum value in Enum.GetValues(flags.GetType()))
        {
            // A zero member is yielded only when flags itself is zero.
            if (flags.HasFlag(value) && !IsCombinedValue(Convert.ToInt32(value))
                && (Convert.ToInt32(value) != 0 || Convert.ToInt32(flags) == 0))
            {
                yield return (T)value;
            }
        }
    }

    /// <summary>
    /// True when more than one bit is set: 6 &amp; 5 = 4, while 4 &amp; 3 = 0.
    /// </summary>
    static bool IsCombinedValue(int value) => (value & (value - 1)) != 0;
}
