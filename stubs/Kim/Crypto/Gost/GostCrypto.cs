// Replaces part of the outside Kim library: the GOST primitives behind its crypto (through BouncyCastle).
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Kim.Crypto.Gost;

/// <summary>GOST R 34.11-2012 (256) hashing, GOST 28147-89 CFB encryption and MAC.</summary>
internal static class GostCrypto
{
    public static readonly SecureRandom Random = new();

    public static byte[] RandomBytes(int length)
    {
        var bytes = new byte[length];
        Random.NextBytes(bytes);
        return bytes;
    }

    public static byte[] Hash(params byte[][] parts)
    {
        var digest = new Gost3411_2012_256Digest();
        foreach (var part in parts) digest.BlockUpdate(part, 0, part.Length);
        var result = new byte[32];
        digest.DoFinal(result, 0);
        return result;
    }

    /// <summary>GOST 28147-89 in CFB mode with a 32-byte key and an 8-byte IV.</summary>
    public static byte[] Cfb(byte[] key, byte[] iv, byte[] data, bool encrypt)
    {
        var cipher = new CfbBlockCipher(new Gost28147Engine(), 64);
        cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
        var result = new byte[data.Length];
        var block = new byte[8];
        for (var i = 0; i < data.Length; i += 8)
        {
            var n = Math.Min(8, data.Length - i);
            Array.Clear(block);
            Array.Copy(data, i, block, 0, n);
            cipher.ProcessBlock(block, 0, block, 0);
            Array.Copy(block, 0, result, i, n);
        }
        return result;
    }

    public static byte[] Mac(byte[] key, byte[] data)
    {
        var mac = new Gost28147Mac();
        mac.Init(new KeyParameter(key));
        mac.BlockUpdate(data, 0, data.Length);
        var result = new byte[mac.GetMacSize()];
        mac.DoFinal(result, 0);
        return result;
    }

    /// <summary>IV (8 bytes) followed by the data encrypted under the key.</summary>
    public static byte[] Seal(byte[] key, byte[] data)
    {
        var iv = RandomBytes(8);
        return iv.Concat(Cfb(key, iv, data, true)).ToArray();
    }

    public static byte[] Open(byte[] key, byte[] sealedData) =>
        Cfb(key, sealedData[..8], sealedData[8..], false);
}
