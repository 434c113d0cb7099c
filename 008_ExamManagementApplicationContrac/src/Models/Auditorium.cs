/*
 * Auditorium record linked to an exam module by ExamModuleId, with an optional Code.
 */
namespace ExamManagement.Application.Contracts.Models;

public class Auditorium
{
    public int Id { get; set; }

    public int ExamModuleId { get; set; }

    public int? Code { get; set; }

    public bool IsReserve { get; set; }
}
