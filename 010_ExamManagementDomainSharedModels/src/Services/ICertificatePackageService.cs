/*
 * Contract that asynchronously returns stored certificates as X509Certificate2 objects.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace ExamManagement.Domain.Shared.Services
{
    public interface ICertificatePackageService
    {
        Task<List<X509Certificate2>> GetCertificatesAsync();
    }
}
