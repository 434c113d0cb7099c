// Replaces part of the outside Kim library: enum descriptions.
using System.ComponentModel;
using System.Reflection;

namespace Kim.Extension;

public static class EnumExtension
{
    /// <summary>
    /// The [Description] of the value (of any of its names), else its name. A flags value that is
    /// no single member gives the descriptions of its set members joined by the separator.
    /// </summary>
    public static string GetDescription(this Enum value, string separator = ", ")
    {
        var type = value.GetType();
        var own = Describe(type, value);
        if (own != null || !type.IsDefined(typeof(FlagsAttribute)))
            return own ?? value.ToString();
        var bits = Convert.ToInt64(value);
        var parts = Enum.GetValues(type).Cast<Enum>().Select(Convert.ToInt64).Distinct()
            .Where(v => v != 0 && (v & (v - 1)) == 0 && (bits & v) == v)
            .Select(v => Describe(type, (Enum)Enum.ToObject(type, v)) ?? Enum.ToObject(type, v).ToString());
        return string.Join(separator, parts);
    }

    private static string Describe(Type type, Enum value) =>
        type.GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => Equals(f.GetValue(null), value))
            .Select(f => f.GetCustomAttribute<DescriptionAttribute>()?.Description)
            .FirstOrDefault(d => d != null);
}
