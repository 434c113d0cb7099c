namespace Shared.Application.Contracts.Enums;

public enum EndExamReason
{
    Standard,
    Reserve,
    Absence,
    Technical
}
