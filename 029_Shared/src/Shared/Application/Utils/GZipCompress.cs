/*
 * Compresses and decompresses data in the gzip format in memory and returns new byte arrays. The
 * stream overloads read their input in chunks until Read returns zero.
 */
using System.IO.Compression;

namespace Shared.Application.Utils;

public class GZipCompress
{
    public static byte[] Compress(Stream data)
    {
        // Rewinds to the start so the whole stream is compressed regardless of earlier reads,
        // which requires a seekable stream.
        data.Position = 0;

        int length;
        using var outStream = new MemoryStream();
        using var zipStream =
            new GZipStream(outStream, CompressionMode.Compress);

        do
        {
            var buffer = new byte[65000];

            length = data.Read(buffer, 0, buffer.Length);
            if (length <= 0) continue;

            zipStream.Write(buffer, 0, length);
        } while (length > 0);

        // Disposing the gzip stream flushes its final block and footer into outStream, so reading
        // the array before this gives truncated output.
        zipStream.Dispose();
        return outStream.ToArray();
    }

    public static byte[] Compress(byte[] data)
    {
        using var outStream = new MemoryStream();
        using var zipStream =
            new GZipStream(outStream, CompressionMode.Compress);

        zipStream.Write(data, 0, data.Length);

        zipStream.Dispose();
        return outStream.ToArray();
    }

    public static byte[] DeCompress(byte[] data)
    {
        var buffer = new byte[4096];
        using var outStream = new MemoryStream();
        using var memoryStream = new MemoryStream(data);
        using var zipStream = new GZipStream(memoryStream, CompressionMode.Decompress);

        var length = 0;
        do
        {
            length = zipStream.Read(buffer, 0, buffer.Length);
            // The continue jumps to the loop test, which ends the loop once Read returns zero.
            if (length <= 0) continue;

            outStream.Write(buffer, 0, length);
        } while (length > 0);

        return outStream.ToArray();
    }

    // DeCompress
    public static byte[] DeCompress(Stream stream)
    {
        var buffer = new byte[4096];
        using var outStream = new MemoryStream();
        // Because leaveOpen is not set, disposing this GZipStream also disposes the caller's
        // stream.
        using var zipStream = new GZipStream(stream, CompressionMode.Decompress);

        var length = 0;
        do
        {
            length = zipStream.Read(buffer, 0, buffer.Length);
            if (length <= 0) continue;

            outStream.Write(buffer, 0, length);
        } while (length > 0);

        return outStream.ToArray();
    }
}
