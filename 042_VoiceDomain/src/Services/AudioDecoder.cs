/*
 * Decodes bytes by reading them back through a XoRStream over the input, in 1024-byte chunks,
 * until Read returns zero.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Voice.Domain.Shared.Services;
using Voice.Domain.Services;

namespace Voice.Domain.Services;

internal class AudioDecoder : IAudioDecoder
{
    public byte[] Decode(byte[] data)
    {
        var xorStream = new XoRStream(new MemoryStream(data));

        var buff = new byte[1024];
        var decodedData = new List<byte>();
        int read;
        do
        {
            read = xorStream.Read(buff, 0, buff.Length);
            // Take(read) keeps only the bytes this read filled, so a short last chunk adds no
            // stale buffer bytes.
            decodedData.AddRange(buff.Take(read));
        } while (read > 0);

        return decodedData.ToArray();
    }
}
