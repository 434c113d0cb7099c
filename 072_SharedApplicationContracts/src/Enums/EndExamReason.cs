namespace Shared.Application.Contracts.Enums;

public enum EndExamReason
{
    Standard,
    Reserve,
    Absence,
    Technical,
    Break,
    // the normal end, as ScanApi's protocol routes name it
    Success = Standard
}
