namespace Scan.Application.Contracts.Services.Preparation;

/// <summary>
/// The checklist item of the test scan: done when the test scanning was completed.
/// </summary>
public interface ITestScanChecker
{
    Task<bool> CompletedAsync(int examModuleId);
}
