// Replaces part of the outside Kim library: the items inside acts and protocols.
using Kim.Common.Infrastructure.Entities;
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities.Enums;

namespace Kim.ProtocolEntities.Items;

public class RegisteredSoftware
{
    public string Name { get; set; }
    public string Version { get; set; }
    public SoftwareTypes SoftwareType { get; set; }
    public RegisterType RegisterType { get; set; }
    public ProgrammingLanguage ProgrammingLanguage { get; set; }
}

public class Passport
{
    public string Number { get; set; }
    public int Region { get; set; }
    public int StationCode { get; set; }
    public string InvenraryNumber { get; set; }
    public ComputerInfo ComputerInfo { get; set; }
    public string Result { get; set; }
    public string TechSpecks { get; set; }
    public string Software { get; set; }
    public string QualityDisplay { get; set; }
    public string QualityMelody { get; set; }
    public string QualitySpeak { get; set; }
    public string Noise { get; set; }
    public string Interop { get; set; }
    public string Volume { get; set; }
    public string BackGroundMylody { get; set; }
}

public class Participant
{
    public string KimNumber { get; set; }
    public int RecordCount { get; set; }
    public int Melody { get; set; }
    public float VolumeMelody { get; set; }
    public float VolumeKim { get; set; }
    public string DeviceAudio { get; set; }
    public DateTime DateTimeInputRegisterNumber { get; set; }
    public DateTime? DateTimeBeginExam { get; set; }
    public DateTime? DateTimeCompleteExam { get; set; }
    public bool IsSaveDrive { get; set; }
    public List<Record> Records { get; set; } = new();
}

public class Record
{
    public string Number { get; set; }
    public DateTime StartRecord { get; set; }
    public string Duration { get; set; }
}

public class ScanSessionInfo
{
    public string AuditoryCode { get; set; }
    public string ScannerName { get; set; }
    public string DriverType { get; set; }
    public bool IsCutOfRedModeOn { get; set; }
    public DateTime BeginScan { get; set; }
    public DateTime EndScan { get; set; }
    public bool HasError { get; set; }
    public string Error { get; set; }
    public List<BarcodeInfo> Barcodes { get; set; } = new();
}

public class BarcodeInfo
{
    public string EanCode { get; set; }
    public string QrCode { get; set; }
    public string ScanType { get; set; }
    public DateTime ProcessedDateTime { get; set; }
    public int ProcessMilliseconds { get; set; }
}

public class ScanAuditoriumInfo
{
    public string AuditoriumCode { get; set; }
    public DateTime? StartScan { get; set; }
    public DateTime? EndScan { get; set; }
    public int RegisterBlank { get; set; }
    public int Blank1 { get; set; }
    public int Blank2Sh1 { get; set; }
    public int Blank2Sh2 { get; set; }
    public int DopBlank2 { get; set; }
    public int Unknown { get; set; }
    public int Dubli { get; set; }
    public int WrongSequence { get; set; }
}

public class StationPrintEndPrintedKims
{
    public string Name { get; set; }
    public int PagesCount { get; set; }
    public bool IsAdditionalPrint { get; set; }
    public string PrinterName { get; set; }
    public DateTime StartPrint { get; set; }
    public DateTime EndPrint { get; set; }
    public PrintDocumentStatus PrintStatus { get; set; }
    public DateTime PrintStatusDate { get; set; }
    public string StatusMessage { get; set; }
    public string ContainerSerialNumber { get; set; }
    public string CertificateSubject { get; set; }
    public string ContainerName { get; set; }
}
