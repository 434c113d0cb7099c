/*
 * Exception whose message lists, one per line, the certificates whose key format differs from the
 * one used for export, and states that the package cannot be exported.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Kim.Extension;

namespace Crypto.Application.Contracts.Exceptions;

public class CertificatePackageKeyAlgorithmException : Exception
{
    public CertificatePackageKeyAlgorithmException(IEnumerable<X509Certificate2> certificates)
    {
        // A null CN() yields an empty line, which keeps one line per certificate.
        var certs = string.Join(
            Environment.NewLine,
            certificates.Select(x => x.CN() ?? ""));

        Message = "Формат сертификата специалиста РЦОИ " + certs + Environment.NewLine +
                  "отличается от используемого для экспорта сертификата." + Environment.NewLine +
                  "Экспорт пакета выполнить невозможно. Обратитесь в РЦОИ для формирования нового пакета сертификатов специалистов РЦОИ.";
    }


    public override string Message { get; }
}
