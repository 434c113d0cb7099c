namespace Crypto.Application.Contracts.Models;

/// <summary>
/// Класс входных данных для входа в токен
/// </summary>
public class TokenFileInput
{
    public string FileName { get; set; }

    /// <summary>
    /// Пароль для чтения закрытого ключа из
    /// закрытого провайдера
    /// </summary>
    public string? Pwd { get; set; }
}
