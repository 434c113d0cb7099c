// Replaces part of iText 7 (iText.IO.Font): font programs made from TrueType bytes, resolved by PDFsharp.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using PdfSharp.Fonts;

namespace iText.IO.Font;

public class FontProgram
{
    internal FontProgram(string family) => Family = family;

    internal string Family { get; }
}

public static class FontProgramFactory
{
    /// <summary>
    /// Registers the bytes without parsing them, so bytes that are no font raise no error here,
    /// unlike iText, which throws.
    /// </summary>
    public static FontProgram CreateFont(byte[] fontProgram) => new(FontResolver.Register(fontProgram));
}

// Serves PDFsharp the registered fonts; any other family gets Debian's DejaVu Sans (fonts-dejavu-core).
internal class FontResolver : IFontResolver
{
    internal const string DefaultFamily = "itext-default";
    private const string DefaultFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
    private static readonly ConcurrentDictionary<string, byte[]> Fonts = new();

    static FontResolver() => GlobalFontSettings.FontResolver = new FontResolver();

    internal static string Register(byte[] bytes)
    {
        var family = "itext-" + Convert.ToHexString(SHA1.HashData(bytes))[..12];
        Fonts.TryAdd(family, bytes);
        return family;
    }

    internal static void Init() { }

    public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) =>
        new(Fonts.ContainsKey(familyName) ? familyName : DefaultFamily, bold, italic);

    public byte[] GetFont(string faceName) =>
        Fonts.TryGetValue(faceName, out var bytes) ? bytes : Fonts.GetOrAdd(DefaultFamily, _ => File.ReadAllBytes(DefaultFile));
}
