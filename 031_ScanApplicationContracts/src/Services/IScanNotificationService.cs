/*
 * Signals that scanning for a session finished, or failed with an error message.
 */
namespace Scan.Application.Contracts.Services;

public interface IScanNotificationService
{
    Task ScanCompleted(int scanSessionId);
    Task ScanError(int scanSessionId, string error);
}
