// Replaces part of the outside Kim library: picking a station's key from a key exchange.
using System.Security.Cryptography.X509Certificates;
using Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;
using Kim.Crypto.Interfaces.Entities;
using Kim.Crypto.Interfaces.Exceptions;

namespace Kim.Crypto.Infrastructure.Extensions;

public static class KeyExchangeExtensions
{
    /// <summary>The session key wrapped for the certificate (matched by serial number).</summary>
    public static ExportedKey ToCspKey(this KeyExchange keyExchange, X509Certificate2 certificate) =>
        keyExchange.Receivers?.FirstOrDefault(r =>
            string.Equals(r.SerialNumber, certificate?.SerialNumber, StringComparison.OrdinalIgnoreCase))
        ?? throw new CryptoServiceException("Ключ доступа не содержит ключа для сертификата токена.");
}
