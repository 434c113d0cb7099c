/*
 * Carries print data between the print services. PrintKimRequest is one print request of an exam
 * module and holds its used copies as KimPrintInfo rows, KimPrintItem is a single queue entry tied
 * to its request id, and PrintKimResult pairs a request with an item. ConfirmPrintKimInput names a
 * queue entry and the status to set, and PrintKimStatItem holds a count per status.
 */
using Print.Application.Contracts.Enums;

namespace Print.Application.Contracts.Models;

/// <summary>
/// A test (demo KIM) print and whether it was confirmed.
/// </summary>
public class PrintKimInfo
{
    public int Id { get; set; }
    public int ExamModuleId { get; set; }
    public DateTime PrintDate { get; set; }
    public string PrinterName { get; set; }
    public int PageCount { get; set; }
    public bool Success { get; set; }
}

/// <summary>
/// One KIM copy of a print queue.
/// </summary>
public class KimPrintItem
{
    public int Id { get; set; }
    public int PrintKimRequestId { get; set; }
    public int Order { get; set; }
    public string KimNumber { get; set; }
    public string BrName { get; set; }
    public string BrNumber { get; set; }
    /// <summary>
    /// Nullable, so a copy can be stored without a page count.
    /// </summary>
    public int? PageCount { get; set; }
    public PrintKimStatus Status { get; set; }
    public string PrinterName { get; set; }
    public DateTime PrintDate { get; set; }
    public DateTime? ChangeStatusDate { get; set; }
    public bool BreakAfterPrint { get; set; }
}

public class KimPrintInfo
{
    public int Id { get; set; }
    public int Order { get; set; }
    public string KimNumber { get; set; }
    public int? PageCount { get; set; }
    public PrintKimStatus Status { get; set; }
    public string PrinterName { get; set; }
    public DateTime PrintDate { get; set; }
    public DateTime? ChangeStatusDate { get; set; }
}

public class PrintKimRequest
{
    public int Id { get; set; }
    public int ExamModuleId { get; set; }
    public int SetsCount { get; set; }
    public DateTime RequestDate { get; set; }
    /// <summary>
    /// Protocol 23 marks the copies of a request whose IsMain is false as additional prints.
    /// </summary>
    public bool IsMain { get; set; }
    public bool IsCompleted { get; set; }
    public DateTime? CompleteDate { get; set; }
    /// <summary>
    /// Starts empty, so a request without copies adds nothing to the printed counts.
    /// </summary>
    public List<KimPrintInfo> UsedKims { get; set; } = new();
}

public class PrintKimResult
{
    public PrintKimRequest PrintKimRequest { get; set; }
    public KimPrintItem KimPrintItem { get; set; }
}

public class ConfirmPrintKimInput
{
    public int KimPrintId { get; set; }
    public PrintKimStatus Status { get; set; }
}

public class PrintKimStatItem
{
    public PrintKimStatus Status { get; set; }
    public int Count { get; set; }
}
