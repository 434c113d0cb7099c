/*
 * Package validation outcomes. Ok is 0, so it is the default value.
 */
namespace ExamManagement.Application.Contracts.Models;

public enum InternetPackageValidateResult
{
    Ok,
    RegionError,
    SubjectError,
    ExamDateError,
    ReadMetadataError
}
