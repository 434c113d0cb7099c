namespace Kege.Application.Contracts.Models.Kim;

/// <inheritdoc />
public class KegeAttachmentStructure
{
    /// <summary>
    /// Порядковый номер вложения
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// Содержимое файла в кодировке base64
    /// </summary>
    public string File { get; set; }

    /// <summary>
    /// Наименование файла
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// Хэш-сумма файла (алгоритм MD5)
    /// </summary>
    public string Md5 { get; set; }
}
