using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Scan.Domain.Shared.Entities;

/// <summary>
/// Отработка сканирования в пооперационном режиме по аудитории проведения (ScanAuditoriumExam)
/// </summary>
[Index(nameof(ScanAuditoriumExamId), IsUnique = true)]
public class TestScanning
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    public int ScanAuditoriumExamId { get; set; }
    /// <summary>
    /// Флаг, подтверждающий завершение тестирования лаборантом
    /// </summary>
    public bool Completed { get; set; }
    /// <summary>
    /// Название сканера
    /// </summary>
    public string ScannerName { get; set; }
    /// <summary>
    /// Название производителя сканера
    /// </summary>
    public string ScannerVendor { get; set; }
    /// <summary>
    /// Название модели сканера
    /// </summary>
    public string ScannerModel { get; set; }

    [ForeignKey(nameof(ScanAuditoriumExamId))]
    public ScanAuditoriumExam ScanAuditoriumExam { get; set; }
}
