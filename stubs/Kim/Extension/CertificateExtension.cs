// Replaces part of the outside Kim library: certificate name helpers.
using System.Security.Cryptography.X509Certificates;

namespace Kim.Extension;

public static class CertificateExtension
{
    /// <summary>The common name (CN) of the certificate's subject.</summary>
    public static string CN(this X509Certificate2 certificate) =>
        certificate.GetNameInfo(X509NameType.SimpleName, false);

    /// <summary>The token's short number: the last (up to nine) digits of its CN, 0 when it has none.</summary>
    public static int GetShortTokenName(this X509Certificate2 certificate)
    {
        var digits = new string(certificate.CN()?.Where(char.IsDigit).TakeLast(9).ToArray());
        return digits.Length == 0 ? 0 : int.Parse(digits);
    }
}
