namespace Crypto.Application.Contracts.Models;

/// <summary>
/// Класс входных данных для входа в токен
/// </summary>
public class TokenInput
{
    /// <summary>
    /// Имя контейнера
    /// или серийный номер устройства
    /// </summary>
    public string Container { get; set; }

    /// <summary>
    /// Пароль для чтения закрытого ключа из
    /// закрытого провайдера
    /// </summary>
    public string? Pwd { get; set; }
}
