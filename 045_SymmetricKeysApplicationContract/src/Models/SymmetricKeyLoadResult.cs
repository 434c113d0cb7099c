namespace SymmetricKeys.Application.Contracts.Models;

/// <summary>
/// Результат загрузки симметричного ключа
/// </summary>
public class SymmetricKeyLoadResult
{
    /// <summary>
    /// Название ключа
    /// </summary>
    public string FileName { get; set; }
    
    /// <summary>
    /// Данные ключа
    /// </summary>
    public SymmetricKey Key { get; set; }

    /// <summary>
    /// Успешна ли загрузка
    /// </summary>
    public bool Success { get; set; }
    
    /// <summary>
    /// Ошибки, если есть
    /// </summary>
    public string[] Errors { get; set; }
}
