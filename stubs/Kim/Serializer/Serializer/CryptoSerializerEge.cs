// Replaces part of the outside Kim library: the exchange-file serializer of the Ege version.
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using Kim.Crypto.Gost;

namespace Kim.Serializer.Serializer;

/// <summary>
/// The replacement's own file format: "KBS1", then the JSON of the object (its run-time type),
/// deflated and encrypted with GOST 28147-89 under the Ege exchange key (IV first).
/// </summary>
public class CryptoSerializerEge : IBSerializer
{
    private static readonly byte[] Magic = "KBS1"u8.ToArray();
    private static readonly byte[] Key = GostCrypto.Hash(Encoding.UTF8.GetBytes("Kim.Serializer.Ege exchange key"));

    public byte[] Serialize<T>(T data)
    {
        var json = JsonSerializer.SerializeToUtf8Bytes(data, data?.GetType() ?? typeof(T));
        using var ms = new MemoryStream();
        using (var deflate = new DeflateStream(ms, CompressionLevel.Fastest))
            deflate.Write(json);
        return Magic.Concat(GostCrypto.Seal(Key, ms.ToArray())).ToArray();
    }

    public Task<byte[]> SerializeAsync<T>(T data) => Task.FromResult(Serialize(data));

    public async Task SerializeAsync<T>(T data, Stream stream) => await stream.WriteAsync(Serialize(data));

    public Task<T> DeserializeAsync<T>(byte[] data)
    {
        if (data.Length < Magic.Length + 8 || !data.AsSpan(0, Magic.Length).SequenceEqual(Magic))
            throw new InvalidDataException("Неверный формат файла.");
        using var deflate = new DeflateStream(new MemoryStream(GostCrypto.Open(Key, data[Magic.Length..])), CompressionMode.Decompress);
        return Task.FromResult(JsonSerializer.Deserialize<T>(deflate));
    }

    public async Task<T> DeserializeAsync<T>(Stream stream)
    {
        using var ms = new MemoryStream();
        await stream.CopyToAsync(ms);
        return await DeserializeAsync<T>(ms.ToArray());
    }
}
