using System.Text.Json;

namespace Print.Domain.Shared.Extensions;

public static class PrintExtensions
{
    /// <summary>
    /// The value as JSON, for the print logs.
    /// </summary>
    public static string ToJson<T>(this T value) => JsonSerializer.Serialize(value);
}
