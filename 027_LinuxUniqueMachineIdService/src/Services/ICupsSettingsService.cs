/*
 * Declares one asynchronous CUPS-settings check whose string result PrintRegisterController
 * returns to clients.
 */
namespace LinuxUniqueMachineIdService.Services
{
    public interface ICupsSettingsService
    {
        Task<string> CheckCupsSettings();
    }
}
