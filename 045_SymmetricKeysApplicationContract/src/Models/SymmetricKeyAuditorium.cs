namespace SymmetricKeys.Application.Contracts.Models;

/// <summary>
/// Информация об аудитории из ключа для шифрования комплектов
/// </summary>
public class SymmetricKeyAuditorium
{
    /// <summary>
    /// Код аудитории
    /// </summary>
    public int Code { get; set; }
    
    /// <summary>
    /// Код предмета
    /// </summary>
    public int SubjectCode { get; set; }

    /// <summary>
    /// Количество участников в аудитории
    /// </summary>
    public int ParticipantCount { get; set; }
}
