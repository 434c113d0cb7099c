/*
 * Stores the actual count for one statistic type of a ScanAuditoriumExam, one row per count.
 */
using Microsoft.EntityFrameworkCore;
using Scan.Domain.Shared.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Scan.Domain.Shared.Entities;

/// <summary>
/// Статистика входящих в состав аудитории проверки комплектов по бланкам
/// </summary>
[Index(nameof(ScanAuditoriumExamId), nameof(StatType))]
public class ScanStatisticStatItem
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    public int ScanAuditoriumExamId { get; set; }

    [ForeignKey(nameof(ScanAuditoriumExamId))]
    public ScanAuditoriumExam ScanAuditoriumExam { get; set; }
    public ScanStats StatType { get; set; }
    public int ActualCount { get; set; }
}
