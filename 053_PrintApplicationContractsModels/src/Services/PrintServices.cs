/*
 * Declares the print contracts of an exam module. They cover the KIM print service and the queue
 * that stores requests and copies. They also cover the protocol 23 report, the printer test page,
 * the demo KIM test print and the store of test print results. ReportService and
 * SyncPrintedService read the queue through GetPrintKimRequestsAsync.
 */
using Print.Application.Contracts.Enums;
using Print.Application.Contracts.Models;
using Print.Domain.Shared.Models;

namespace Print.Application.Contracts.Services;

/// <summary>
/// Prints the KIMs of an exam module from its loaded internet package, one copy at a time.
/// </summary>
public interface IPrintKimService
{
    Task<PrintKimStats> GetKimStatsAsync(int examModuleId);
    bool IsKimLoaded(int examModuleId);
    Task LoadInternetPackageAsync(int examModuleId);
    void UnloadInternetPackage(int examModuleId);
    Task<PrintKimResult> ConfirmPrintKimAsync(ConfirmPrintKimInput input);
    Task<KimPrintItem> ChangeKimPrintStatusAsync(ConfirmPrintKimInput input);
    Task<PrintKimRequest> GetActivePrintKimRequestAsync(int examModuleId);
    Task<PrintKimRequest> GetPrintKimRequestAsync(int printKimRequestId);
    Task RemovePrintRequestsAsync(int examModuleId);
    Task<PrintKimRequest> CreatePrintKimRequestAsync(int examModuleId, int setsCount);
    /// <summary>
    /// The host URL and error path are passed on in the same role as the host parameters of
    /// IPrintingService, naming where the printing library reports its errors.
    /// </summary>
    Task<PrintKimResult> PrintKimAsync(int examModuleId, string hostBaseUrl, string errorApiPath);
    Task<KimPdf> GenerateKimPdfAsync(int examModuleId);
    Task<List<KimPrintItem>> GetPrintKimQueueAsync(int examModuleId);
}

public interface IPrintQueueService
{
    Task<PrintKimRequest> CreatePrintKimRequestAsync(int examModuleId, int setsCount);
    Task<bool> HasInCompletedKimPrintsAsync(int examModuleId);
    Task<List<PrintKimRequest>> GetPrintKimRequestsAsync(int examModuleId);
    Task<PrintKimRequest> GetActivePrintRequestAsync(int examModuleId);
    Task<PrintKimRequest> GetPrintKimRequestAsync(int printKimRequestId);
    Task<KimPrintItem> CreatePrintQueueItemAsync(KimPrintItem item);
    Task<KimPrintItem> SetPrintQueueItemStatusAsync(int kimPrintId, PrintKimStatus status);
    Task<bool> ClosePrintRequestIfCompletedAsync(int kimPrintRequestId);
    Task<List<KimPrintItem>> GetPrintQueueItemsAsync(int examModuleId);
    Task RemovePrintRequestsAsync(int examModuleId);
}

/// <summary>
/// The print protocols of an exam module.
/// </summary>
public interface IReportService
{
    /// <summary>
    /// Returns the PDF bytes of protocol 23 with its attachment merged, and throws when the module
    /// id is unknown.
    /// </summary>
    Task<byte[]> GenerateProtocol23Async(int examModuleId);
    /// <summary>
    /// Needs a configured printer, or it throws before any PDF is built.
    /// </summary>
    Task PrintProtocol23Async(int examModuleId);
    /// <summary>
    /// Writes into the station's report folder under path and creates the folder when it is
    /// missing.
    /// </summary>
    Task SaveProtocol23Async(int examModuleId, string path);
}

public interface ITestPagePrintService
{
    /// <summary>
    /// The host parameters may be left null, as with IPrintingService.Print.
    /// </summary>
    Task PrintTestPageAsync(PrinterDto printSettings, string? hostUrlParam = null, string? hostErrorPathParam = null);
    Task<byte[]> GetTestBlank(string printerName, ExamInfo? examInfo = null, DateTime? printed = null);
    Task SavePrinterAsync(PrinterDto printer);
    Task<Printer> GetPrinterAsync();
}

/// <summary>
/// Prints the demo KIM of an exam module's subject as its test print.
/// </summary>
public interface IDemoKimPrintService
{
    Task<PrintKimInfo> Print(int examModuleId, string? hostUrlParam = null, string? hostErrorPathParam = null);
    Task<KimPdf> GenerateKimAsync(int examModuleId);
    Task<PrintKimInfo> SavePrintResultAsync(PrintKimInfo printKimResult);
    Task ResetTestPrintAsync(int examModuleId);
}

public interface ITestPrintInfoService
{
    /// <summary>
    /// Returns null when the module has no stored test print, as the nullable result type allows.
    /// </summary>
    Task<PrintKimInfo?> GetAsync(int examModuleId);
    Task<PrintKimInfo> SaveAsync(PrintKimInfo printKimInfo);
    Task ResetAsync(int examModuleId);
}
