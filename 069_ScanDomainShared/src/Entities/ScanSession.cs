/*
 * Represents one scanning run on a named scanner for a ScanAuditoriumExam, with a start time and
 * an optional end time, and groups the ScanMetadata rows it produced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Scan.Domain.Shared.Entities;

public class ScanSession
{
    public ScanSession()
    {
        // Starts as an empty set, so scans can be added to a new session without a null check.
        Scans = new HashSet<ScanMetadata>();
    }

    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    public int AuditoriumExamId { get; set; }
    public string ScannerName { get; set; }
    public string ScannerVendor { get; set; }
    public string ScannerModel { get; set; }
    public DateTime Start { get; set; }
    /// <summary>
    /// Nullable, so a session that has no end time yet can still be stored.
    /// </summary>
    public DateTime? End { get; set; }

    [ForeignKey(nameof(AuditoriumExamId))]
    public ScanAuditoriumExam AuditoriumExam { get; set; }

    public ICollection<ScanMetadata> Scans { get; set; }
}
