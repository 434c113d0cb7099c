using System;

namespace SymmetricKeys.Application.Contracts.Models;

/// <summary>
/// Данные симметричного ключа
/// </summary>
public class SymmetricKey
{
    /// <summary>
    /// Id симм. ключа
    /// </summary>
    public int Id { get; set; }
    
    /// <summary>
    /// Название файла
    /// </summary>
    public string FileName { get; set; }
    
    /// <summary>
    /// Код аудитории (заполняется при загрузке ключа)
    /// </summary>
    public int? AuditoriumCode { get; set; }

    /// <summary>
    /// Количество участников в аудитории
    /// (указывается при загрузке ключа)
    /// </summary>
    public int ParticipantCount { get; set; }

    /// <summary>
    /// Дата загрузки
    /// </summary>
    public DateTime LoadDate { get; set; }

    /// <summary>
    /// Id файла в таблице files
    /// </summary>
    public int FileId { get; set; }
}
