/*
 * Registers a base URL under a key, then looks it up by that key.
 */
namespace Shared.Application.Contracts.Services;

public interface IApiRegistrationService
{
    void RegisterApi(string apiKey, string apiBaseUrl);

    string GetBaseUrl(string apiKey);
}
