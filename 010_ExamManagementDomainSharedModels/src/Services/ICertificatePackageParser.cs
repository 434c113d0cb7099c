/*
 * Contract turning a file's bytes and name into the Models CertificatePackage, not the same-named
 * entity.
 */
using System.Threading.Tasks;
using ExamManagement.Domain.Shared.Models;

namespace ExamManagement.Domain.Shared.Services
{
    public interface ICertificatePackageParser
    {
        Task<CertificatePackage> ParseAsync(byte[] file, string fileName);
    }
}
