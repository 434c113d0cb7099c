/*
 * Loaded internet package for one subject and exam date, with its file name, an optional
 * PackageHash and the load time. Exam modules are looked up by its Id.
 */
using Scheduler.Core.Enums;

namespace ExamManagement.Application.Contracts.Models;

public class InternetPackage
{
    public int Id { get; set; }

    public string FileName { get; set; } = null!;

    public string? PackageHash { get; set; }

    public DateTime ExamDate { get; set; }

    public int SubjectCode { get; set; }

    public SubjectType SubjectType { get; set; }

    public string SubjectName { get; set; } = null!;

    public DateTime LoadDate { get; set; }
}
