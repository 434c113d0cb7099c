/*
 * Identifies an exam for export by region, MSU, station and computer codes, the subject, the exam
 * date, the exam and module types, and the IsReserve flag.
 */
using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Enums;
using System;

namespace Scan.Domain.Shared.Models.Export;

public class ExamInfo
{
    public int RegionCode { get; set; }
    public int MsuCode { get; set; }
    public int StationCode { get; set; }
    public int ComputerNumber { get; set; }
    public int SubjectCode { get; set; }
    public string SubjectName { get; set; }
    public DateTime ExamDate { get; set; }
    public ExamType ExamType { get; set; }
    public ModuleType ModuleType { get; set; }
    public bool IsReserve { get; set; }
}
