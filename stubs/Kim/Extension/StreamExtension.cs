// Replaces part of the outside Kim library: barcode and hex XOR helpers.
namespace Kim.Extension;

public static class StreamExtension
{
    /// <summary>
    /// The linked barcode of a blank: the first 12 digits of the barcode XOR the key, completed
    /// with the EAN-13 check digit. A key of 0 gives the barcode itself (with its check digit).
    /// </summary>
    public static string GetXorResult(int key, string barcode)
    {
        var body = ((long.Parse(barcode[..12]) ^ key) % 1_000_000_000_000L).ToString("D12");
        var sum = body.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
        return body + (10 - sum % 10) % 10;
    }

    /// <summary>XORs each hex digit with the key's hex digit at the same place (the key repeats).</summary>
    public static string XorHexStrings(this string hex, string key) =>
        string.Concat(hex.Select((c, i) =>
            (Convert.ToInt32(c.ToString(), 16) ^ Convert.ToInt32(key[i % key.Length].ToString(), 16)).ToString("X")));
}
