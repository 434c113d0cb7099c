/*
 * Returns the application name and version as an AppVersion.
 */
using Shared.Application.Contracts.Models;

namespace Shared.Application.Contracts.Services
{
    public interface ISoftwareVersionService
    {
        AppVersion Get();
    }
}
