/*
 * Links a scan auditorium exam id to its auditorium code and an optional export time.
 */
using System;

namespace Scan.Domain.Shared.Models.ScanAuditoriums;

public class ScanAuditorium
{
    public int ScanAuditoriumExamId { get; set; }
    public int AuditoriumCode { get; set; }
    public DateTime? ExportTime { get; set; }
}
