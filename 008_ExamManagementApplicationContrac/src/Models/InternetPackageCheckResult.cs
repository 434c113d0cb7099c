/*
 * Pre-download check result for a package file: whether it can be downloaded, whether confirmation
 * is required, and an optional reason.
 */
namespace ExamManagement.Application.Contracts.Models;

public class InternetPackageCheckResult
{
    public string FileName { get; set; } = null!;

    public bool CanDownload { get; set; }

    public bool ConfirmationRequired { get; set; }

    public string? Reason { get; set; }
}
