/*
 * Asynchronous contract for test scanning of an exam module: reading and setting scan state,
 * saving scans from a path, resetting, and checking for or copying test forms.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;
public interface ITestScanService
{
    public Task<TestScanningInfo> GetTestScanningInfoAsync(int examModuleId);

    public Task SaveScansAsync(int examModuleId, int scanAuditoriumExamId, string path);

    public Task<TestScanningInfo> SetTestScanState(int scanAuditoriumExamId, bool isCompleted);

    public Task ResetTestScan(int examModuleId);

    public Task<bool> HasTestFormsAsync(int examModuleId);

    public Task<Models.FileInfo> CopyTestFormsAsync();
}
