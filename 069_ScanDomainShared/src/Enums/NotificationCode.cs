/*
 * Numbers every notification kind: codes 0 to 25 are set explicitly, the names after them are
 * aliases of those codes, and the last block counts on implicitly from 26. Because aliases share a
 * value, comparing or storing either name gives the same number.
 */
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
    RecognitionError = 25,
    // the names the notification builders use for the same codes
    NoFullWorks = FullWorks, AllIncompleteWorks = NotFullWorks, FooterMissing = MissingVed,
    /// <summary>
    /// Each alias equals its target, so Doubles == Duplicates == 5; a switch cannot list both names
    /// as cases, and Enum.ToString on a shared value may return either name.
    /// </summary>
    NotRecognizedImages = UnknownImages, Doubles = Duplicates, IncorrectWorks = OtherSubject, OutOfPps = Blanks,
    UnfilledBo2 = MissingDop, AuditoryAltForms = NotFullMash, AltFormMissing = MissingRequiredForms,
    BadImages = BadFormat, Bo2Count = MismatchBlanks, NewCommentsBadImeges = BadFormatWithoutComment,
    KimCountAndAuditoryCheck = MismatchFullWorks, PrintInStation = NotEverythingPrintedWasScanned,
    OtherComputerPrints = OtherStation, Bo2Sequence = WrongSequence, PpsAltForms = StaffForms,
    PpsInAuditoryForms = AuditoriumForms, IncorrectGeometryImages = WrongGeometry, NotProcessedImages = RecognitionError,

    // codes that only the check lists of each exam version name
    BadRecognizeSeries = RecognitionError + 1, BadRecognizeNumber, Blacklist, DoubleScan, SubjectCodeMismatch,
    /// <summary>
    /// Counting on from BadRecognizeSeries = 26, UnknownVariant is 31 and NotScanned is 66, so
    /// inserting or reordering a name here shifts every later value.
    /// </summary>
    UnknownVariant, PersonalCodeNotExists, ExitDone, NoBlank, BackScanner, NoPhoto,
    FormatSpecificationMismatch, ExamEnded, AcceptedToScan, StaffSubjectCodeMismatch, IgnoringBlankEmptiness,
    StrikethroughStaff, StaffCodeNotExists, ImperfectWorkDetected, EmptyImage, UnknownImageType,
    BlankOtherAudience, OtherRegionOrAuditorium, OtherGexamCode, EmptyDboBlank, BlankPageMissing, MissingForm,
    MissingRequierdForm, ZeroQr, ZeroQrNull, ZeroCodeNull, BlankGeometryError, NotRecognize, HeadquarterBlank,
    BlankSetIncomplete, Other, AttendanceRecordScheduleAbsent, FillingError, NotTranscribed, ZeroCount,
    NotScanned
}
