/*
 * Encrypts with a session key for a given public key and decrypts with an X509Certificate2, plus
 * AES encryption and decryption with a raw key.
 */
using System.Security.Cryptography.X509Certificates;

namespace Shared.Application.Contracts.Services;

public interface ICryptManager
{
    byte[] EncryptWithSessionKey(byte[] data, byte[] publicKey);

    byte[] DecryptWithSessionKey(byte[] data, X509Certificate2 cert);

    byte[] AESEncrypt(byte[] bytesToBeEncrypted, byte[] aesKey);

    byte[] AESDecrypt(byte[] bytesToBeDecrypted, byte[] aesKey);
}
