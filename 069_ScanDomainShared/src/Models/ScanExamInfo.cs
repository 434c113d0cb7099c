/*
 * Identifies a scanned exam by region, station, auditorium and subject codes, module type and exam
 * date.
 */
using ExamManagement.Domain.Shared.Enums;
using System;

namespace Scan.Domain.Shared.Models;

public class ScanExamInfo
{
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int AuditoriumCode { get; set; }
    public int SubjectCode { get; set; }
    public ModuleType ModuleType { get; set; }
    public DateTime ExamDate { get; set; }
}
