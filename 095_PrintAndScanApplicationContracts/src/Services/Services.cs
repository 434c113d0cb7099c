using ExamManagement.Application.Contracts.Models;

namespace PrintAndScan.Application.Contracts.Services;

/// <summary>
/// The reports of a station that prints and scans: protocol 0101, the exam journal and the
/// technical-readiness act.
/// </summary>
public interface IReportService
{
    Task PrintProtocol0101Async(int examModuleId);
    Task SaveProtocol0101Async(int examModuleId, string path);
    Task<byte[]> GenerateProtocol0101Async(ExamModule examModule, Station station);
    Task SaveJournalAsync(int examModuleId, string path);
    Task SaveTechReadyActAsync(int examModuleId, string path);
}

/// <summary>
/// Hands the count of successfully printed KIMs over to the scanning of the same auditorium.
/// </summary>
public interface ISyncPrintedService
{
    Task SyncAsync(int examModuleId);
}
