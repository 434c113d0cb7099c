// Replaces part of the outside Kim library: the crypto provider interface of the station token.
using System.Security.Cryptography.X509Certificates;
using Kim.Crypto.Interfaces.Entities;

namespace Kim.Crypto.Interfaces;

public delegate void CryptoProgressDelegate(int percent);

public interface ICryptoService : IDisposable
{
    IEnumerable<ICspProvider> GetContainerNames();
    bool LoadContainer(ICspProvider container, string password = null);
    byte[] Encrypt(byte[] data, bool salt, int? keyId = null, Action<int> progress = null);
    byte[] Encrypt(byte[] data, int? keyId = null, Action<int> progress = null);
    byte[] Decrypt(byte[] data, int? keyId = null);
    byte[] DecryptWithSalt(byte[] data, bool checkResult, int? keyId = null);
    byte[] Decrypt(byte[] data, byte[] originalHash, int? keyId = null);
    ExportedKey ExportSessionKey(X509Certificate2 certificate, int? keyId = null);
    void ImportSessionKey(ExportedKey exportedKey);
    byte[] EncryptMessage(byte[] data, IEnumerable<X509Certificate2> certificate, CryptoProgressDelegate progress = null);
    byte[] DecryptMessage(byte[] data, CryptoProgressDelegate progress = null);
    void SetPassword(byte[] password);
    void SetPassword(string password);
    X509Certificate2 GetCertificate();
    X509Certificate2 GetCertificate(ICspProvider container, string password = null);
    ICspProvider Convert<T>(object item) where T : ICspProvider;
    bool IsContainerLoaded { get; }
    ICspProvider GetContainer { get; }
}
