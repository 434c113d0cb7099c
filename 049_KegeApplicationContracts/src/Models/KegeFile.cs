namespace Kege.Application.Contracts.Models;

/// <inheritdoc />
public class KegeFile
{
    /// <summary>
    /// Название файла
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Данные
    /// </summary>
    public byte[]? Data { get; set; }
}
