using ExamManagement.Domain.Shared.Entities;
using Kim.Common.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Scan.Domain.Shared.Entities;

/// <summary>
/// Статистика по аудиториям проверки
/// </summary>
public class ScanAuditoriumExam
{
    public ScanAuditoriumExam()
    {
        ScanSessions = new HashSet<ScanSession>();
        StatItems = new HashSet<ScanStatisticStatItem>();
    }

    /// <summary>
    /// Идентификатор аудитории проверки
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    /// <summary>
    /// Идентификатор аудитории проведения
    /// </summary>
    public int AuditoriumId { get; set; }

    /// <summary>
    /// Разрешенные типы бланков
    /// </summary>
    public BlankBarcodeType AllowedBlankTypes { get; set; }
    
    /// <summary>
    /// Запрет на формирование пакета по аудитории при ошибке лазерного софта
    /// </summary>
    public bool OutOfKey { get; set; }
    public int? ParticipantCount { get; set; }

    /// <summary>
    /// Количество напечатанных комплектов
    /// </summary>
    public int? PrintedSetCount { get; set; }

    public int? KimCount { get; set; }
    public int? RejectKimCount { get; set; }
    public int? DraftCount { get; set; }
    public int? Reg { get; set; }
    public int? A1 { get; set; }
    public int? A2Sh1 { get; set; }
    public int? A2Sh2 { get; set; }
    public int? Additional { get; set; }
    public int? Absence { get; set; }
    public int? Aborted { get; set; }
    public int? Deleted { get; set; }
    public int? SavedWorkCount { get; set; }
    /// <summary>
    /// Количество кимов на брайле и увеличенном шрифте
    /// </summary>
    public int? BrailleKimCount { get; set; }
    public bool IgnoreNotifications { get; set; }
    public string MissingRequiredForms { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? ExportTime { get; set; }

    [ForeignKey(nameof(AuditoriumId))]
    public Auditorium Auditorium { get; set; }
    public virtual ICollection<ScanSession> ScanSessions { get; set; }
    public virtual ICollection<ScanStatisticStatItem> StatItems { get; set; }
    public ICollection<ScanAuditoriumExamLog> ChangeLog { get; set; }
    
    /// <summary>
    /// Отработка аудитории технологом (пооперационный режим)
    /// </summary>
    public TestScanning TestScanning { get; set; }
}
