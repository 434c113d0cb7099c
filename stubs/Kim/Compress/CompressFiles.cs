// Replaces part of the outside Kim library: zip archives with an optional password (through SharpZipLib).
using ICSharpCode.SharpZipLib.Zip;
using Kim.Compress.Items;
using Kim.Compress.Outputs;
using Kim.Compress.Sources;

namespace Kim.Compress;

/// <summary>The zip deflate level.</summary>
public enum CompressionType
{
    Fastest = 1
}

public class CompressArgument
{
    public CompressionType CompressionLevel { get; set; } = CompressionType.Fastest;
    public IOutput Output { get; set; }
    public IInputSource InputSource { get; set; }
    public string Password { get; set; }
}

public class DecompressArgument
{
    public ZipFileSource Source { get; set; }
    public string Password { get; set; }
    /// <summary>Only file entries, no directory entries.</summary>
    public bool OnlyFiles { get; set; }
    /// <summary>Entry names (or file names) to extract; empty or null extracts all.</summary>
    public string[] DecompressFileName { get; set; }
}

public static class CompressFiles
{
    /// <summary>Writes the input entries into a zip; with a password the entries are AES-256 encrypted.</summary>
    public static void ZipCompress(CompressArgument argument)
    {
        using var stream = argument.Output.Open();
        using var zip = new ZipOutputStream(stream);
        zip.SetLevel((int)argument.CompressionLevel);
        if (!string.IsNullOrEmpty(argument.Password)) zip.Password = argument.Password;
        foreach (var (name, data) in argument.InputSource.GetEntries())
        {
            var entry = new ZipEntry(ZipEntry.CleanName(name)) { DateTime = DateTime.Now, Size = data.Length };
            if (!string.IsNullOrEmpty(argument.Password)) entry.AESKeySize = 256;
            zip.PutNextEntry(entry);
            zip.Write(data);
            zip.CloseEntry();
        }
    }

    public static List<DecompressItem> ZipDeCompress(DecompressArgument argument)
    {
        using var zip = new ZipFile(argument.Source.Open()) { Password = argument.Password };
        var result = new List<DecompressItem>();
        foreach (ZipEntry entry in zip)
        {
            if (argument.OnlyFiles && !entry.IsFile) continue;
            if (argument.DecompressFileName is { Length: > 0 } names
                && !names.Any(n => n == entry.Name || n == Path.GetFileName(entry.Name))) continue;
            using var ms = new MemoryStream();
            if (entry.IsFile) zip.GetInputStream(entry).CopyTo(ms);
            result.Add(new DecompressItem { Name = entry.Name, File = ms.ToArray() });
        }
        return result;
    }
}
