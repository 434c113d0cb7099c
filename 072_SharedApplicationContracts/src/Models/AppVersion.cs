/*
 * Application name and version text, as returned by ISoftwareVersionService.Get.
 */
namespace Shared.Application.Contracts.Models;

public class AppVersion
{
    public string AppName { get; set; }

    public string Version { get; set; }
}
