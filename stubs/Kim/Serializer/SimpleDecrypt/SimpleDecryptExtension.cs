// Replaces part of the outside Kim library: the light encryption of workstation answer files.
using System.Text;
using Kim.Crypto.Gost;

namespace Kim.Serializer.SimpleDecrypt;

/// <summary>
/// Answer files are the replacement's own format: IV (8 bytes) and the content encrypted with
/// GOST 28147-89 CFB under the fixed workstation key. Encrypt writes what Decrypt reads.
/// </summary>
public static class SimpleDecryptExtension
{
    private static readonly byte[] Key = GostCrypto.Hash(Encoding.UTF8.GetBytes("Kim.Serializer.SimpleDecrypt workstation key"));

    public static byte[] Encrypt(this byte[] data) => GostCrypto.Seal(Key, data);

    /// <summary>Decrypts the stream from its start.</summary>
    public static byte[] Decrypt(this Stream stream)
    {
        using var ms = new MemoryStream();
        stream.Position = 0;
        stream.CopyTo(ms);
        return GostCrypto.Open(Key, ms.ToArray());
    }
}
