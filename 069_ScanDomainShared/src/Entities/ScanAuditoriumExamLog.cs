/*
 * Stores a snapshot of a ScanAuditoriumExam's counters, linked to it through ScanAuditoriumExamId,
 * together with who made the change, when it was made and a one-character action code.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Scan.Domain.Shared.Entities;

public class ScanAuditoriumExamLog
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int LogId { get; set; }
    public int ScanAuditoriumExamId { get; set; }
    public bool OutOfKey { get; set; }
    /// <summary>
    /// These nullable counters match the nullable fields of ScanAuditoriumExam, so a value that was
    /// never set is logged as null rather than zero.
    /// </summary>
    public int? ParticipantCount { get; set; }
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
    public int? BrailleKimCount { get; set; }

    /// <summary>
    /// With Required and StringLength(1), ActionType must be present and at most one character
    /// long.
    /// </summary>
    [StringLength(1)]
    [Required] 
    public string ActionType { get; set; }
    public DateTime ChangeDate { get; set; }

    [Required]
    public string Editor { get; set; }

    [ForeignKey(nameof(ScanAuditoriumExamId))]
    public ScanAuditoriumExam ScanAuditoriumExam { get; set; }
}
