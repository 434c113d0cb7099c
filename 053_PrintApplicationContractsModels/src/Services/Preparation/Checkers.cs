namespace Print.Application.Contracts.Services.Preparation;

/// <summary>
/// The checklist item of the test print: done when the last test print was confirmed.
/// </summary>
public interface ITestPrintChecker
{
    Task<bool> CompletedAsync(int examModuleId);
}

public interface IPrintProtocol0101Checker
{
    Task<bool> CompletedAsync(int examModuleId);
}
