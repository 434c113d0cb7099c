// Replaces the outside library Data.Transfer.Enities: the export package (.bnk, .kbnk) with its auditoriums and data items.
using System.Text.Json.Serialization;
using Kim.Common.Infrastructure.Enums;
using Scheduler.Core.Enums;

namespace Data.Transfer.Enities;

public class DataPackage
{
    public TypeFile File { get; set; }
    public ExamType ExamType { get; set; }
    public DateTime CreateDate { get; set; }
    public string SubjectName { get; set; }
    public int SubjectCode { get; set; }
    /// <summary>dd.MM.yyyy</summary>
    public string ExamDate { get; set; }
    public int MsuCode { get; set; }
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public List<AuditoryPackageBase> Auditorium { get; set; } = new();

    /// <summary>Written after the metadata, each item's data as raw bytes.</summary>
    [JsonIgnore]
    public List<DataPackageItem> DataPackageItem { get; set; } = new();
}

public class DataPackageItem
{
    public string FileName { get; set; }
    public int AuditoryCode { get; set; }
    public int SubjectCode { get; set; }
    public bool IsZip { get; set; }
    public bool WithEncryption { get; set; }
    [JsonIgnore]
    public byte[] Data { get; set; }
}

[JsonDerivedType(typeof(AuditoryPackage), "scan")]
[JsonDerivedType(typeof(KegeAuditoryPackage), "kege")]
[JsonDerivedType(typeof(VoiceAuditoryPackage), "voice")]
public abstract class AuditoryPackageBase
{
    public int AuditoryCode { get; set; }
    public int? ParticipantCount { get; set; }
}

/// <summary>Auditorium of a blanks package: expected blank counts and the scanned documents.</summary>
public class AuditoryPackage : AuditoryPackageBase
{
    public int BrExpected { get; set; }
    public int A1Expected { get; set; }
    public int A2Sh1Expected { get; set; }
    public int A2Sh2Expected { get; set; }
    public int DopExpected { get; set; }
    public int Absence { get; set; }
    public int Aborted { get; set; }
    public int Deleted { get; set; }
    public List<ScanDocumentPackage> ScanDocuments { get; set; } = new();
}

public class ScanDocumentPackage
{
    public int BlankNumber { get; set; }
    public string DocName { get; set; }
    public BlankBarcodeType DocType { get; set; }
    public bool HasBadFormat { get; set; }
    public int SubjectCode { get; set; }
    public int CurrentRotation { get; set; }
}

public class KegeAuditoryPackage : AuditoryPackageBase
{
    public int WorksCount { get; set; }
    public List<AnswerPackage> AnswerPackages { get; set; } = new();
}

public class AnswerPackage
{
    public string FileName { get; set; }
    public int AnswersCount { get; set; }
    public string KimNumber { get; set; }
    public string ComputerNumber { get; set; }
    public string CheckSum { get; set; }
    public long Size { get; set; }
}

public class VoiceAuditoryPackage : AuditoryPackageBase
{
    public int WorksCount { get; set; }
    public List<AnswerItem> Answers { get; set; } = new();
}

/// <summary>One recorded answer of a voice package.</summary>
public class AnswerItem
{
    public int Number { get; set; }
    public string KimNumber { get; set; }
    public string ComputerNumber { get; set; }
    public string FileName { get; set; }
    public long Size { get; set; }
    public DateTime StartTime { get; set; }
    public TimeSpan? Duration { get; set; }
    public bool IsMissing { get; set; }
}
