// Replaces part of the outside Kim library: MD5 and SHA-256 sums as lower-case hex.
using System.Security.Cryptography;
using System.Text;

namespace Kim.Extension;

public static class HashExtension
{
    public static string GetMd5Hash(this byte[] data) => Convert.ToHexStringLower(MD5.HashData(data));

    public static string GetMd5Hash(this string text) => Encoding.UTF8.GetBytes(text).GetMd5Hash();

    /// <summary>Hashes the whole stream: a seekable one from its start (callers hash a file just written).</summary>
    public static string GetMd5Hash(this Stream stream)
    {
        if (stream.CanSeek) stream.Position = 0;
        return Convert.ToHexStringLower(MD5.HashData(stream));
    }

    public static string GetSHA256Hash(this byte[] data) => Convert.ToHexStringLower(SHA256.HashData(data));

    /// <summary>The SHA-256 sums of the data's consecutive 1 MiB blocks.</summary>
    public static List<string> MakeHashList(this byte[] data) =>
        data.Chunk(1 << 20).Select(block => block.GetSHA256Hash()).ToList();
}
