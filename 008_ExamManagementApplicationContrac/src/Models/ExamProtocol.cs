/*
 * Recorded reason for ending an exam, with its creation time.
 */
using Shared.Application.Contracts.Enums;

namespace ExamManagement.Application.Contracts.Models;

public class ExamProtocol
{
    public EndExamReason EndExamReason { get; set; }

    public DateTime CreateDate { get; set; }
}
