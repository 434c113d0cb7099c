/*
 * Settings naming a hidden folder and the two registry file names used by print registration.
 */
namespace Shared.Application.Contracts.Models;

public class ApplicationOptions
{
    public string HiddenFolder { get; set; }

    public string Dbo2RegistryFileName { get; set; }

    public string KimNumbersRegistryFileName { get; set; }
}
