/*
 * Gets, saves and deletes a TokenCertificate for each exam module. The get result may be null.
 */
using Crypto.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface ITokenCertificateService
{
    Task<TokenCertificate?> GetTokenCertificateAsync(int examModuleId);

    Task SaveTokenCertificateAsync(int examModuleId, TokenCertificate tokenCertificate);

    Task DeleteTokenCertificateAsync(int examModuleId);
}
