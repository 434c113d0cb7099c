/*
 * Exception carrying only a fixed Russian message with the package file name inserted.
 */
using System;

namespace ExamManagement.Domain.Shared.Exceptions
{
    public class CertificatePackageExpiredException : Exception
    {
        public CertificatePackageExpiredException(string fileName)
            : base($"Срок действия сертификата специалиста РЦОИ в пакете {fileName} истек.")
        {
        }
    }
}
