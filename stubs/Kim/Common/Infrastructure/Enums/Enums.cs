// Replaces part of the outside Kim library: small enums of the exam data.
namespace Kim.Common.Infrastructure.Enums;

public enum EndExamReason
{
    NoReason = 0,
    Success = 1,
    Break = 2,
    Reserve = 3,
    Absence = 4,
    Technical = 5
}

public enum TypeFile
{
    File = 0,
    Result = 1,
    BlankTest = 2,
    BLANK_TEST = BlankTest,
    Kege = 3,
    Voice = 4
}

public enum PrintDocumentStatus
{
    Printed = 0,
    Success = Printed,
    Error = 1,
    Canceled = 2
}
