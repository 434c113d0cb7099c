/*
 * Subject of one certificate and its validity window, from NotBefore to NotAfter.
 */
namespace ExamManagement.Application.Contracts.Models;

public class Certificate
{
    public string Subject { get; set; } = null!;

    public DateTime NotBefore { get; set; }

    public DateTime NotAfter { get; set; }
}
