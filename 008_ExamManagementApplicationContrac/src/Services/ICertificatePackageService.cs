/*
 * Reads, saves and deletes a certificate package. SaveAsync takes either bytes with a file name or
 * a full path, while GetAsync and DeleteAsync take no key.
 */
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface ICertificatePackageService
{
    Task<CertPackage?> GetAsync();

    Task<CertPackage> SaveAsync(byte[] file, string fileName);

    Task<CertPackage> SaveAsync(string fullFileName);

    Task DeleteAsync();
}
