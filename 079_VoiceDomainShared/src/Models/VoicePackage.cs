using System.Text.Json.Serialization;
using Kim.Common.Infrastructure.Enums;
using Scheduler.Core.Enums;

namespace Voice.Domain.Shared.Models;

/// <summary>
/// Информация о голосовом Пакете
/// </summary>
public class VoicePackage
{
    /// <summary>
    /// Формат файла 
    /// </summary>
    public TypeFile File { get; set; }

    /// <summary>
    /// Дата создания
    /// </summary>
    public DateTime CreateDate { get; set; }

    /// <summary>
    /// Наименование региона
    /// </summary>
    [JsonIgnore]
    public string RegionName { get; set; }

    /// <summary>
    /// Код регион
    /// </summary>
    public int RegionCode { get; set; }

    /// <summary>
    /// Код станции
    /// </summary>
    public int StationCode { get; set; }

    /// <summary>
    /// Компьютер для экспорта
    /// </summary>
    public int ExportComputer { get; set; }

    /// <summary>
    /// Код предмета
    /// </summary>
    public int SubjectCode { get; set; }

    /// <summary>
    /// Наименование предмета
    /// </summary>
    [JsonIgnore]
    public string SubjectName { get; set; }

    /// <summary>
    /// Дата экзамена
    /// </summary>
    public DateTime ExamDate { get; set; }

    /// <summary>
    /// Уровень экзамена
    /// </summary>
    public ExamType ExamType { get; set; }

    /// <summary>
    /// Аудитории с записями
    /// </summary>
    public VoiceAuditorium Auditorium { get; set; }
}
