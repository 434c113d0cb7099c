namespace Scan.Domain.Shared.Enums;

public enum NotificationCode
{
    EmptyImages = 0,
    UnknownImages = 1,
    FullWorks = 2,
    NotFullWorks = 3,
    MissingVed = 4,
    Duplicates = 5,
    OtherSubject = 6,
    Blanks = 7,
    MissingDop = 8,
    NotFullMash = 9,
    MissingRequiredForms = 10,
    BadFormat = 11,
    MismatchBlanks = 12,
    BadFormatWithoutComment = 13,
    MismatchFullWorks = 14,   
    NotEverythingPrintedWasScanned = 15,
    OtherStation = 16,
    WrongSequence = 17,
    StaffForms = 18,
    AuditoriumForms = 19,
    WrongGeometry = 20,
    MissingBlanks = 21,
    OtherRegionOrStation = 22,
    QrNotFound = 23,
    EanNotFound = 24,
    RecognitionError = 25
}
