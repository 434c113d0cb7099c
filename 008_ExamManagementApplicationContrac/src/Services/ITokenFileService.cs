using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface ITokenFileService
{
    Task<TokenFileInfo?> GetTokenInfoAsync();

    Task<TokenFile?> GetTokenAsync();

    /// <summary>
    /// Сохранить информацию о токене.
    /// </summary>
    /// <param name="tokenFileInfo">Данные о токене.</param>
    Task<TokenFileInfo?> SaveTokenAsync(TokenFileInfo tokenFileInfo);

    /// <summary>
    /// Получить данные о токене
    /// </summary>
    TokenFile? GetToken();
}
