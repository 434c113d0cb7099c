using Scan.Application.Contracts.Models;
using FileInfo = Scan.Application.Contracts.Models.FileInfo;

namespace Scan.Application.Contracts.Services;
public interface ITestScanService
{
    /// <summary>
    /// Letesztelhető? MIndenhátő 20 scan kell, és van megatláható Test szkennelő
    /// </summary>
    Task<TestScanningInfo> GetTestScanningInfoAsync(int examModuleId);

    /// <summary>
    /// Mentes az ajánlott könytárba F:\BT\TD\Teacher\{ExamModuleId}\Test
    /// </summary>
    Task SaveScansAsync(int examModuleId, int scanAuditoriumExamId, string path);

    /// <summary>
    /// Keyed by scanAuditoriumExamId, while GetTestScanningInfoAsync and ResetTestScan work per
    /// exam module. Neither method has the Async suffix.
    /// </summary>
    Task<TestScanningInfo> SetTestScanState(int scanAuditoriumExamId, bool isCompleted);

    Task ResetTestScan(int examModuleId);

    Task<bool> HasTestFormsAsync(int examModuleId);

    Task<FileInfo> CopyTestFormsAsync();
}
