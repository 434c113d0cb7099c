namespace Voice.Domain.Shared.Models.Export;

/// <summary>
/// Информация о дате выгрузки ключа
/// </summary>
public class KeyUploadInfo
{
    /// <summary>
    /// Дата и время выгрузки ключа
    /// </summary>
    public DateTime? UploadDate { get; set; }
}
