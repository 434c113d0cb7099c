/*
 * Station passport text for an exam module: result, technical specs and software.
 */
namespace ExamManagement.Application.Contracts.Models;

public class PassportItem
{
    public string Result { get; set; } = null!;

    public string TechSpecks { get; set; } = null!;

    public string Software { get; set; } = null!;
}
