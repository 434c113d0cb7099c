namespace Voice.Domain.Shared.Models.Export;

/// <summary>
/// Информация об использованном интернет-пакете
/// </summary>
public class InternetPackageInfo
{
    /// <summary>
    /// Имя файла
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// Хэш-код пакета
    /// </summary>
    public string PackageHash { get; set; }

    /// <summary>
    /// Дата и время формирования пакета
    /// </summary>
    public DateTime LoadDate { get; set; }
}
