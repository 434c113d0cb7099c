/*
 * Token storage with both async and synchronous reads, either of which may return null.
 */
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface ITokenRepository
{
    Task<TokenFile?> GetTokenAsync();

    Task<TokenFileInfo?> SaveTokenAsync(TokenFileInfo tokenFileInfo);

    TokenFile? GetToken();
}
