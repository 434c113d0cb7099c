/*
 * Download or upload result, with a Success flag, an optional Reason and a nullable
 * InternetPackage.
 */
namespace ExamManagement.Application.Contracts.Models;

public class InternetPackageUploadResult
{
    public bool Success { get; set; }

    public string? Reason { get; set; }

    public InternetPackage? InternetPackage { get; set; }
}
