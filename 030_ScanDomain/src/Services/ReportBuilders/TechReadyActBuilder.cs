/*
 * Gathers the parts of a scanner readiness act through chained Add calls and turns them into an
 * ActScannerReport in Build. Each Add stores its argument in a field, overwriting any earlier
 * value, and returns the same builder. Nothing is checked until Build, which reads several members
 * of the exam info. AddExamInfo must therefore be called first, or Build throws on the null field.
 * Build can be called more than once. Each call makes a new report that holds the same object and
 * list references.
 */
using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Items;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Models.Reports;
using ScanSessionInfo = Kim.ProtocolEntities.Items.ScanSessionInfo;

namespace Scan.Domain.Services.ReportBuilders;

internal class TechReadyActBuilder : ITechReadyActBuilder
{
    #region Implementation of ITechReadyActBuilder

    private string _appVersion;
    private ExamInfo _examInfo;
    private ComputerInfo _computerInfo;
    private List<ScanSessionInfo> _scanSessions;
    private string _computerUniqueHash;
    private string _computerUniqueValue;

    public ITechReadyActBuilder AddAppVersion(string appVersion)
    {
        _appVersion = appVersion;
        return this;
    }

    public ITechReadyActBuilder AddExamInfo(ExamInfo examInfo)
    {
        _examInfo = examInfo;
        return this;
    }

    public ITechReadyActBuilder AddScanSessions(List<ScanSessionInfo> scanSessions)
    {
        _scanSessions = scanSessions;
        return this;
    }

    public ITechReadyActBuilder AddComputerInfo(ComputerInfo computerInfo)
    {
        _computerInfo = computerInfo;
        return this;
    }

    public ITechReadyActBuilder AddComputerUniqueHash(string computerUniqueHash)
    {
        _computerUniqueHash = computerUniqueHash;
        return this;
    }

    public ITechReadyActBuilder AddComputerUniqueValue(string computerUniqueValue)
    {
        _computerUniqueValue = computerUniqueValue;
        return this;
    }

    public ActScannerReport Build()
    {
        // Certificate fields are left null, and auditory and wave codes are fixed at 0. The exam's
        // computer number becomes the report's position number. The sessions list is assigned as
        // it is, not copied.
        var act = new ActScannerReport
        {
            CertificateInfo = null,
            CertificatePackageHash = null,
            CertificatePackageCreateTime = null,
            ExamType = _examInfo.ExamType,
            RegionCode = _examInfo.RegionCode,
            AuditoryCode = 0,
            StationCode = _examInfo.StationCode,
            SubjectCode = _examInfo.SubjectCode,
            WaveCode = 0,
            SubjectName = _examInfo.SubjectName,
            ExamDate = _examInfo.ExamDate,
            IsReserve = _examInfo.IsReserve,
            PositionNumber = _examInfo.ComputerNumber,
            SoftVersion = _appVersion,
            ComputerUniqueHash = _computerUniqueHash,
            ComputerUniqueValue = _computerUniqueValue,
            ComputerInfo = _computerInfo,
            ScanSessions = _scanSessions,
        };

        return act;
    }

    #endregion
}
