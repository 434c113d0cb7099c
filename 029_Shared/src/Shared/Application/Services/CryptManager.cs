using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

/// <summary>
/// AES with a random IV before the cipher text, under the SHA-256 of the given key. The session-key pair
/// wraps a fresh key with the recipient's RSA key (OAEP-SHA256) and puts it, length first, before the data.
/// </summary>
public class CryptManager : ICryptManager
{
    public byte[] EncryptWithSessionKey(byte[] data, byte[] publicKey)
    {
        using var rsa = RSA.Create();
        rsa.ImportSubjectPublicKeyInfo(publicKey, out _);
        var key = RandomNumberGenerator.GetBytes(32);
        var wrapped = rsa.Encrypt(key, RSAEncryptionPadding.OaepSHA256);
        return [.. BitConverter.GetBytes(wrapped.Length), .. wrapped, .. AESEncrypt(data, key)];
    }

    public byte[] DecryptWithSessionKey(byte[] data, X509Certificate2 cert)
    {
        using var rsa = cert.GetRSAPrivateKey();
        var length = BitConverter.ToInt32(data, 0);
        var key = rsa.Decrypt(data[4..(4 + length)], RSAEncryptionPadding.OaepSHA256);
        return AESDecrypt(data[(4 + length)..], key);
    }

    public byte[] AESEncrypt(byte[] bytesToBeEncrypted, byte[] aesKey)
    {
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(aesKey);
        return [.. aes.IV, .. aes.EncryptCbc(bytesToBeEncrypted, aes.IV)];
    }

    public byte[] AESDecrypt(byte[] bytesToBeDecrypted, byte[] aesKey)
    {
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(aesKey);
        return aes.DecryptCbc(bytesToBeDecrypted[16..], bytesToBeDecrypted[..16]);
    }
}
