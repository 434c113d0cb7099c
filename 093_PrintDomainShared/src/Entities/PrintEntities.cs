using System.ComponentModel.DataAnnotations.Schema;
using Print.Domain.Shared.Enums;

namespace Print.Domain.Shared.Entities;

/// <summary>
/// One test (demo KIM) print of an exam module and whether it was confirmed.
/// </summary>
public class TestPrint
{
    public int Id { get; set; }
    public int ExamModuleId { get; set; }
    public DateTime PrintDate { get; set; }
    public string PrinterName { get; set; }
    public int PageCount { get; set; }
    public bool Success { get; set; }
}

/// <summary>
/// A print queue of an exam module: how many sets to print; the first one is the main print.
/// </summary>
public class PrintKimRequest
{
    public int Id { get; set; }
    public int ExamModuleId { get; set; }
    public int SetsCount { get; set; }
    public DateTime RequestDate { get; set; }
    public bool IsMain { get; set; }
    public bool IsCompleted { get; set; }
    public DateTime? CompleteDate { get; set; }
    public List<KimPrint> KimPrints { get; set; } = new();
}

/// <summary>
/// One KIM copy sent to the printer within a print queue.
/// </summary>
public class KimPrint
{
    public int Id { get; set; }
    public int PrintKimRequestId { get; set; }
    [ForeignKey(nameof(PrintKimRequestId))]
    public PrintKimRequest KimPrintRequest { get; set; }
    public int Order { get; set; }
    public string KimNumber { get; set; }
    public string BrName { get; set; }
    public string BrNumber { get; set; }
    public int? PageCount { get; set; }
    public PrintKimStatus Status { get; set; }
    public string PrinterName { get; set; }
    public DateTime PrintDate { get; set; }
    public DateTime? ChangeStatusDate { get; set; }
    public bool BreakAfterPrint { get; set; }
}
