/*
 * Exam details used in reports: module id, name and type, location codes, exam type and date, the
 * subject with its type, the blank set type and the reserve flag.
 */
using Scheduler.Core.Enums;
using System;
using ExamManagement.Domain.Shared.Enums;

namespace Scan.Domain.Shared.Models.Reports;

public class ExamInfo
{
    public int ExamModuleId { get; set; }
    public string ModuleName { get; set; }
    public ModuleType ModuleType { get; set; }
    public int RegionCode { get; set; }
    public int MsuCode { get; set; }
    public int StationCode { get; set; }
    public int ComputerNumber { get; set; }
    /// <summary>
    /// Unlike the other location codes this one is nullable, so it can be left unset.
    /// </summary>
    public int? AuditoriumCode { get; set; }
    public ExamType ExamType { get; set; }
    public DateTime ExamDate { get; set; }
    public int SubjectCode { get; set; }
    public string SubjectName { get; set; }
    public SubjectType SubjectType { get; set; }
    public BlankSetType BlankSetType { get; set; }
    public bool IsReserve { get; set; }
}
