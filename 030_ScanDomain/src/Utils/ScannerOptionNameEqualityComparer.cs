/*
 * Compares scanner option names while ignoring a leading run of dashes.
 */
namespace Scan.Domain.Utils;

public class ScannerOptionNameEqualityComparer : IEqualityComparer<string>
{
    public bool Equals(string x, string y)
    {
        // A null or empty name never equals anything, not even itself.
        if (String.IsNullOrEmpty(x) || String.IsNullOrEmpty(y))
        {
            return false;
        }

        return String.Equals(Normalize(x), Normalize(y));
    }

    public int GetHashCode(string obj)
    {
        return HashCode.Combine(Normalize(obj));
    }

    /// <summary>
    /// Dashes are stripped only when the name starts with "--", so "--mode" equals "mode" while
    /// "-mode" does not.
    /// </summary>
    private string Normalize(string value)
    {
        if (!value.StartsWith("--"))
        {
            return value;
        }

        return value.TrimStart('-');
    }
}
