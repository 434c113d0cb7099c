/*
 * Implements the library crypto interface with no cryptographic backing. GetContainerNames and
 * LoadContainer throw InvalidOperationException saying КриптоПро is not installed. Every other
 * operation throws NotImplementedException, and Dispose does nothing. Both properties have no
 * setter or initializer, so they keep their defaults.
 */
using System.Security.Cryptography.X509Certificates;
using Kim.Crypto.Interfaces;
using Kim.Crypto.Interfaces.Entities;
using ICryptoService = Kim.Crypto.Interfaces.ICryptoService;

namespace Crypto.Application.Services;

public class CryptoServiceNotInstalled : ICryptoService
{
    public void Dispose()
    {

    }

    /// <summary>
    /// If this instance backs CryptoService, GetTokens logs this exception and rethrows its own
    /// generic CSP error.
    /// </summary>
    public IEnumerable<ICspProvider> GetContainerNames()
    {
        throw new InvalidOperationException("КриптоПро не установлен.");
    }

    /// <summary>
    /// Throws whether or not a password is given, so CheckToken can never reach a loaded container
    /// through this implementation.
    /// </summary>
    public bool LoadContainer(ICspProvider container, string password = null)
    {
        throw new InvalidOperationException("КриптоПро не установлен.");
    }

    public byte[] Encrypt(byte[] data, bool salt, int? keyId = null, Action<int> progress = null)
    {
        throw new NotImplementedException();
    }

    public byte[] Encrypt(byte[] data, int? keyId = null, Action<int> progress = null)
    {
        throw new NotImplementedException();
    }

    public byte[] Decrypt(byte[] data, int? keyId = null)
    {
        throw new NotImplementedException();
    }

    public byte[] DecryptWithSalt(byte[] data, bool checkResult, int? keyId = null)
    {
        throw new NotImplementedException();
    }

    public byte[] Decrypt(byte[] data, byte[] originalHash, int? keyId = null)
    {
        throw new NotImplementedException();
    }

    public ExportedKey ExportSessionKey(X509Certificate2 certificate, int? keyId = null)
    {
        throw new NotImplementedException();
    }

    public void ImportSessionKey(ExportedKey exportedKey)
    {
        throw new NotImplementedException();
    }

    public byte[] EncryptMessage(byte[] data, IEnumerable<X509Certificate2> certificate, CryptoProgressDelegate progress = null)
    {
        throw new NotImplementedException();
    }

    public byte[] DecryptMessage(byte[] data, CryptoProgressDelegate progress = null)
    {
        throw new NotImplementedException();
    }

    public void SetPassword(byte[] password)
    {
        throw new NotImplementedException();
    }

    public void SetPassword(string password)
    {
        throw new NotImplementedException();
    }

    public X509Certificate2 GetCertificate()
    {
        throw new NotImplementedException();
    }
    public X509Certificate2 GetCertificate(ICspProvider container, string password = null)
    {
        throw new NotImplementedException();
    }

    public ICspProvider Convert<T>(object item) where T : ICspProvider
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Always false and always null. With this instance, CryptoService.GetCertificateInfo()
    /// therefore stops at its not-loaded check instead of reaching GetCertificate.
    /// </summary>
    public bool IsContainerLoaded { get; }
    public ICspProvider GetContainer { get; }
}
