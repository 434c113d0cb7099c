// Replaces part of the outside Kim library: the GOST crypto provider over the software key containers.
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Kim.Crypto.Gost;
using Kim.Crypto.Gost.Exceptions;
using Kim.Crypto.Interfaces;
using Kim.Crypto.Interfaces.Entities;
using Kim.Crypto.Interfaces.Exceptions;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Kim.Crypto.Infrastructure;

/// <summary>
/// Session keys (GOST 28147-89, 256 bit) are known by their SystemIdentity: made by
/// ExportSessionKey, or imported with the loaded container's private key. Encrypted data is the
/// replacement's own format: [IV, 8 bytes, when salted] + CFB(data + GOST R 34.11-2012 hash of
/// data). EncryptMessage writes "KEM1", the JSON length (4 bytes) and JSON of the receivers'
/// ExportedKey entries, then the content salted-encrypted under a one-time key.
/// </summary>
public class GostCryptoService : ICryptoService
{
    private static readonly byte[] MessageMagic = "KEM1"u8.ToArray();
    private readonly ConcurrentDictionary<int, byte[]> _sessionKeys = new();
    private readonly ConcurrentDictionary<string, AsymmetricKeyParameter> _privateKeys = new();
    private SoftContainer _container;
    private int? _lastKeyId;

    public bool IsContainerLoaded => _container != null;
    public ICspProvider GetContainer => _container;

    public IEnumerable<ICspProvider> GetContainerNames() => SoftContainer.List().ToList();

    /// <summary>Makes the container current; with a password also opens its private key.</summary>
    public bool LoadContainer(ICspProvider container, string password = null)
    {
        if (container is not SoftContainer soft) return false;
        if (password != null)
        {
            try
            {
                _privateKeys[soft.Container] = soft.PrivateKey(password);
            }
            catch (CryptoServiceException)
            {
                return false;
            }
        }
        _container = soft;
        return true;
    }

    public void SetPassword(string password)
    {
        if (_container == null) throw new CryptoServiceException("Контейнер не загружен.");
        _privateKeys[_container.Container] = _container.PrivateKey(password);
    }

    public void SetPassword(byte[] password) => SetPassword(System.Text.Encoding.UTF8.GetString(password));

    public X509Certificate2 GetCertificate() => _container?.Certificate;

    public X509Certificate2 GetCertificate(ICspProvider container, string password = null) =>
        ((SoftContainer)Convert<SoftContainer>(container)).Certificate;

    /// <summary>A container given as itself or by its name.</summary>
    public ICspProvider Convert<T>(object item) where T : ICspProvider =>
        item as ICspProvider ?? GetContainerNames().FirstOrDefault(c => c.Container == item?.ToString())
        ?? throw new CryptoServiceException($"Контейнер {item} не найден.");

    public ExportedKey ExportSessionKey(X509Certificate2 certificate, int? keyId = null)
    {
        var id = keyId ?? NewKeyId();
        var sessionKey = _sessionKeys.GetOrAdd(id, _ => GostCrypto.RandomBytes(32));
        _lastKeyId = id;
        var result = Wrap(sessionKey, certificate);
        result.SystemIdentity = id;
        return result;
    }

    public void ImportSessionKey(ExportedKey exportedKey)
    {
        _sessionKeys[exportedKey.SystemIdentity] = Unwrap(exportedKey);
        _lastKeyId = exportedKey.SystemIdentity;
    }

    public byte[] Encrypt(byte[] data, bool salt, int? keyId = null, Action<int> progress = null)
    {
        var key = SessionKey(keyId);
        var body = data.Concat(GostCrypto.Hash(data)).ToArray();
        var result = salt ? GostCrypto.Seal(key, body) : GostCrypto.Cfb(key, new byte[8], body, true);
        progress?.Invoke(100);
        return result;
    }

    public byte[] Encrypt(byte[] data, int? keyId = null, Action<int> progress = null) => Encrypt(data, false, keyId, progress);

    public byte[] Decrypt(byte[] data, int? keyId = null) =>
        Check(GostCrypto.Cfb(SessionKey(keyId), new byte[8], data, false), true);

    public byte[] DecryptWithSalt(byte[] data, bool checkResult, int? keyId = null)
    {
        if (data.Length < 8 + 32) throw new CryptoServiceException("Неверный формат зашифрованных данных.");
        return Check(GostCrypto.Open(SessionKey(keyId), data), checkResult);
    }

    public byte[] Decrypt(byte[] data, byte[] originalHash, int? keyId = null)
    {
        var result = Decrypt(data, keyId);
        if (!GostCrypto.Hash(result).SequenceEqual(originalHash))
            throw new CryptoServiceException("Контрольная сумма расшифрованных данных не совпадает.");
        return result;
    }

    public byte[] EncryptMessage(byte[] data, IEnumerable<X509Certificate2> certificate, CryptoProgressDelegate progress = null)
    {
        var key = GostCrypto.RandomBytes(32);
        var header = JsonSerializer.SerializeToUtf8Bytes(certificate.Select(c => Wrap(key, c)).ToList());
        var body = GostCrypto.Seal(key, data.Concat(GostCrypto.Hash(data)).ToArray());
        progress?.Invoke(100);
        return MessageMagic.Concat(BitConverter.GetBytes(header.Length)).Concat(header).Concat(body).ToArray();
    }

    /// <summary>Decrypts a message for the loaded container's certificate.</summary>
    public byte[] DecryptMessage(byte[] data, CryptoProgressDelegate progress = null)
    {
        if (data.Length < 8 || !data.AsSpan(0, 4).SequenceEqual(MessageMagic))
            throw new CryptoServiceException("Неверный формат сообщения.");
        var length = BitConverter.ToInt32(data, 4);
        var receivers = JsonSerializer.Deserialize<List<ExportedKey>>(data.AsSpan(8, length));
        var serial = GetCertificate()?.SerialNumber;
        var receiver = receivers.FirstOrDefault(r => string.Equals(r.SerialNumber, serial, StringComparison.OrdinalIgnoreCase))
                       ?? throw new CryptoServiceException("Сообщение зашифровано не для сертификата загруженного контейнера.");
        var result = Check(GostCrypto.Open(Unwrap(receiver), data[(8 + length)..]), true);
        progress?.Invoke(100);
        return result;
    }

    public void Dispose()
    {
        _sessionKeys.Clear();
        _privateKeys.Clear();
    }

    private static int NewKeyId() => BitConverter.ToInt32(GostCrypto.RandomBytes(4)) & int.MaxValue;

    private byte[] SessionKey(int? keyId) =>
        _sessionKeys.TryGetValue(keyId ?? _lastKeyId ?? 0, out var key)
            ? key
            : throw new CryptoServiceException($"Сеансовый ключ {keyId} не импортирован.");

    private static byte[] Check(byte[] body, bool checkResult)
    {
        var data = body[..^32];
        if (checkResult && !GostCrypto.Hash(data).SequenceEqual(body[^32..]))
            throw new CryptoServiceException("Не удалось расшифровать данные: неверный ключ или повреждённые данные.");
        return data;
    }

    private static ExportedKey Wrap(byte[] sessionKey, X509Certificate2 certificate)
    {
        if (new X509CertificateParser().ReadCertificate(certificate.RawData).GetPublicKey() is not ECPublicKeyParameters
            { Parameters: ECGost3410Parameters } receiverKey)
            throw new PublicKeyException($"Сертификат {certificate.Subject} не содержит ключа ГОСТ Р 34.10-2012.");
        var generator = new ECKeyPairGenerator("ECGOST3410");
        generator.Init(new ECKeyGenerationParameters(receiverKey.Parameters, GostCrypto.Random));
        var ephemeral = generator.GenerateKeyPair();
        var ukm = GostCrypto.RandomBytes(8);
        byte[] kek;
        try
        {
            kek = Agree(ephemeral.Private, ukm, receiverKey);
        }
        catch (Exception e)
        {
            throw new AgreeKeyContextException("Ошибка согласования ключа.", e);
        }
        return new ExportedKey
        {
            SerialNumber = certificate.SerialNumber,
            EncryptedKey = GostCrypto.Cfb(kek, ukm, sessionKey, true),
            PublicKey = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(ephemeral.Public).GetDerEncoded(),
            Ukm = ukm,
            Mac = GostCrypto.Mac(kek, sessionKey)
        };
    }

    private byte[] Unwrap(ExportedKey key)
    {
        if (_container == null || !_privateKeys.TryGetValue(_container.Container, out var privateKey))
            throw new SessionKeyException("Закрытый ключ контейнера не загружен.");
        try
        {
            var kek = Agree(privateKey, key.Ukm, PublicKeyFactory.CreateKey(key.PublicKey));
            var sessionKey = GostCrypto.Cfb(kek, key.Ukm, key.EncryptedKey, false);
            if (GostCrypto.Mac(kek, sessionKey).SequenceEqual(key.Mac)) return sessionKey;
        }
        catch (Exception e)
        {
            throw new SessionKeyException("Не удалось импортировать сеансовый ключ.", e);
        }
        throw new SessionKeyException("Сеансовый ключ зашифрован не для ключа загруженного контейнера.");
    }

    private static byte[] Agree(AsymmetricKeyParameter privateKey, byte[] ukm, AsymmetricKeyParameter publicKey)
    {
        var agreement = new ECVkoAgreement(new Gost3411_2012_256Digest());
        agreement.Init(new ParametersWithUkm(privateKey, ukm));
        var kek = new byte[agreement.AgreementSize];
        agreement.CalculateAgreement((ICipherParameters)publicKey, kek, 0);
        return kek;
    }
}
