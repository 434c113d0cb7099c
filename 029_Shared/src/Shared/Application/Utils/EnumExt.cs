namespace Shared.Application.Utils;

public static class EnumExt
{
    public static IEnumerable<T> ToList<T>(this T flags) where T : Enum
    {
        foreach (Enum value in Enum.GetValues(flags.GetType()))
        {
            if (flags.HasFlag(value) && !IsCombinedValue(Convert.ToInt32(value)))
            {
                yield return (T)value;
            }
        }
    }

    static bool IsCombinedValue(int value) => (value & (value - 1)) != 0;
}
