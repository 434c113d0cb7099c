// Replaces part of the outside Kim library: a software key container standing in for the hardware token.
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Kim.Crypto.Gost;
using Kim.Crypto.Interfaces;
using Kim.Crypto.Interfaces.Exceptions;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.Rosstandart;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Kim.Crypto.Infrastructure;

/// <summary>
/// One container is one file "&lt;name&gt;.key" (JSON): the certificate (DER) and the PKCS#8 GOST
/// R 34.10-2012 private key, encrypted with GOST 28147-89 under the hash of a salt and the
/// password, with a MAC that tells a wrong password.
/// </summary>
public class SoftContainer : ICspProvider
{
    public const string ProviderName = "Kim software GOST key container";

    public SoftContainer(string container, byte[] data)
    {
        Container = container;
        Data = data;
    }

    public string Container { get; }
    public string Provider => ProviderName;
    /// <summary>The container file's content.</summary>
    public byte[] Data { get; }

    /// <summary>
    /// The folder of the containers: the KIM_KEY_CONTAINERS environment variable, else
    /// "Kim/containers" under the user's local application data folder.
    /// </summary>
    public static string Root { get; set; } = Environment.GetEnvironmentVariable("KIM_KEY_CONTAINERS")
        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Kim", "containers");

    public static IEnumerable<SoftContainer> List() =>
        Directory.Exists(Root)
            ? Directory.GetFiles(Root, "*.key").OrderBy(f => f)
                .Select(f => new SoftContainer(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f)))
            : [];

    public X509Certificate2 Certificate => X509CertificateLoader.LoadCertificate(Read().Certificate);

    /// <summary>The private key, or a CryptoServiceException when the password is wrong.</summary>
    internal AsymmetricKeyParameter PrivateKey(string password)
    {
        var file = Read();
        var kek = GostCrypto.Hash(file.Salt, Encoding.UTF8.GetBytes(password ?? ""));
        var pkcs8 = GostCrypto.Open(kek, file.Key);
        if (!GostCrypto.Mac(kek, pkcs8).SequenceEqual(file.Mac))
            throw new CryptoServiceException("Неверный пароль контейнера.");
        return PrivateKeyFactory.CreateKey(pkcs8);
    }

    /// <summary>
    /// Makes a container with a new GOST R 34.10-2012 (256) key and a self-signed certificate for
    /// the common name, and saves it in Root.
    /// </summary>
    public static SoftContainer Create(string container, string password, string commonName, DateTime? notAfter = null)
    {
        var oid = RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA;
        var generator = new ECKeyPairGenerator("ECGOST3410");
        generator.Init(new ECKeyGenerationParameters(new ECGost3410Parameters(
            new ECNamedDomainParameters(oid, ECGost3410NamedCurves.GetByOid(oid)), oid,
            RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null), GostCrypto.Random));
        var pair = generator.GenerateKeyPair();
        var name = new X509Name("CN=" + commonName);
        var certificate = new X509V3CertificateGenerator();
        certificate.SetSerialNumber(new BigInteger(1, GostCrypto.RandomBytes(8)));
        certificate.SetIssuerDN(name);
        certificate.SetSubjectDN(name);
        certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        certificate.SetNotAfter(notAfter ?? DateTime.UtcNow.AddYears(1));
        certificate.SetPublicKey(pair.Public);
        var signed = certificate.Generate(new Asn1SignatureFactory("GOST3411-2012-256WITHECGOST3410-2012-256", pair.Private));

        var salt = GostCrypto.RandomBytes(16);
        var kek = GostCrypto.Hash(salt, Encoding.UTF8.GetBytes(password ?? ""));
        var pkcs8 = PrivateKeyInfoFactory.CreatePrivateKeyInfo(pair.Private).GetDerEncoded();
        var data = JsonSerializer.SerializeToUtf8Bytes(new ContainerFile(
            signed.GetEncoded(), salt, GostCrypto.Seal(kek, pkcs8), GostCrypto.Mac(kek, pkcs8)));
        Directory.CreateDirectory(Root);
        File.WriteAllBytes(Path.Combine(Root, container + ".key"), data);
        return new SoftContainer(container, data);
    }

    private ContainerFile Read() => JsonSerializer.Deserialize<ContainerFile>(Data);

    private record ContainerFile(byte[] Certificate, byte[] Salt, byte[] Key, byte[] Mac);
}
