/*
 * Fluent builder of an ActScannerReport: each Add call returns the builder for chaining, and Build
 * ends the chain and returns the report.
 */
using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities.Items;
using Kim.ProtocolEntities.Acts;
using Scan.Domain.Shared.Models.Reports;

namespace Scan.Domain.Shared.Contracts.ReportBuilders;
public interface ITechReadyActBuilder
{
    ITechReadyActBuilder AddAppVersion(string appVersion);

    ITechReadyActBuilder AddExamInfo(ExamInfo examInfo);

    /// <summary>
    /// The fully qualified type name pins this list to the ScanSessionInfo from
    /// Kim.ProtocolEntities.Items.
    /// </summary>
    ITechReadyActBuilder AddScanSessions(List<Kim.ProtocolEntities.Items.ScanSessionInfo> scanSessions);

    ITechReadyActBuilder AddComputerInfo(ComputerInfo computerInfo);

    ITechReadyActBuilder AddComputerUniqueHash(string computerUniqueHash);

    ITechReadyActBuilder AddComputerUniqueValue(string computerUniqueHashValue);

    ActScannerReport Build();
}
