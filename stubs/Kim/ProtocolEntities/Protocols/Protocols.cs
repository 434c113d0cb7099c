// Replaces part of the outside Kim library: the exam protocols (journals) of the stations.
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Items;

namespace Kim.ProtocolEntities.Protocols;

public class ProtocolKegeReport : ReportBase
{
    public string KimNumber { get; set; }
    public DateTime KeyUploadDate { get; set; }
    public EndExamReason Reason { get; set; }
    public int FinishType { get; set; }
    public int TaskCount { get; set; }
    public string CheckSum { get; set; }
    public DateTime? InputRegisterNumber { get; set; }
    public DateTime? AgreementDate { get; set; }
    public DateTime? BeginExam { get; set; }
    public DateTime? CompleteExam { get; set; }
    public DateTime? DateTimeExportRecords { get; set; }
    public List<string> AnswerDumps { get; set; }
}

public class ProtocolVoiceReport : ReportBase
{
    public string AudioDevice { get; set; }
    public DateTime KeyUploadDate { get; set; }
    public EndExamReason Reason { get; set; }
    public List<Participant> Participants { get; set; }
}

public class ProtocolScannerReport : ReportBase
{
    public int NoScanReason { get; set; }
    public List<ScanSessionInfo> ScanSessions { get; set; }
    public ScanAuditoriumInfo[] Auditoriums { get; set; }
}

public class PrintProtocol : ReportBase
{
    public EndExamReason Reason { get; set; }
    public StationPrintEndPrintedKims[] Printed { get; set; }
    public DateTime KeyUploadDate { get; set; }
    public CertificateInfo CertificateInfo { get; set; }
    public int NoScanReason { get; set; }
    public List<ScanSessionInfo> ScanSessions { get; set; }
    public ScanAuditoriumInfo[] Auditoriums { get; set; }
}
