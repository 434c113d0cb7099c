using Audio.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Models;
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Items;
using Scan.Application.Contracts.Models;
using SymmetricKeys.Application.Contracts.Models;
using ScanAuditoriumInfo = Kim.ProtocolEntities.Items.ScanAuditoriumInfo;
using ScanSessionInfo = Kim.ProtocolEntities.Items.ScanSessionInfo;

namespace Reports.Application.Services.PrintProtocol;

public interface IPrintProtocolFactory
{
    /// <summary>
    /// A new act or protocol of type T with the station's exam type, software version and computer
    /// identity filled in.
    /// </summary>
    Task<IPrintProtocolBuilder<T>> CreateModel<T>() where T : ReportBase, new();
}

/// <summary>
/// The exam, station and auditorium fill the fields every act and protocol has; the other values go
/// to the member of the same name (Reason, Printed, KeyUploadDate, Equipments, CertificateInfo,
/// FullPackage..., TestScanningInfo, PlaybackInfo, NoScanReason, ScanSessions, Auditoriums) when T has one.
/// </summary>
public interface IPrintProtocolBuilder<T> where T : ReportBase
{
    T GetModel();

    IPrintProtocolBuilder<T> Set(ExamModule examModule);
    IPrintProtocolBuilder<T> Set(Station station);
    IPrintProtocolBuilder<T> Set(Auditorium auditorium);
    IPrintProtocolBuilder<T> Set(EndExamReason reason);
    IPrintProtocolBuilder<T> Set(StationPrintEndPrintedKims[] printed);
    IPrintProtocolBuilder<T> Set(SymmetricKey key);
    IPrintProtocolBuilder<T> Set(Equipment[] equipments);
    IPrintProtocolBuilder<T> Set(CertificateInfo certificateInfo);
    IPrintProtocolBuilder<T> Set(InternetPackage internetPackage);
    IPrintProtocolBuilder<T> Set(TestScanningInfo testScan);
    IPrintProtocolBuilder<T> Set(PlaybackInfo playbackInfo);
    IPrintProtocolBuilder<T> SetNoScanReason(int reason);
    IPrintProtocolBuilder<T> SetScanSessions(List<ScanSessionInfo> scanSessions);
    IPrintProtocolBuilder<T> SetScanAuditoriums(ScanAuditoriumInfo[] auditoriums);

    /// <summary>
    /// Serializes the report into path/{its report folder}/{its report name}.
    /// </summary>
    Task SaveToFileAsync(string path);
}
