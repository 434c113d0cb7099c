namespace Scan.Application.Contracts.Models;

/// <summary>
/// Scanner options as JSON text, with a flag that tells user-saved options apart from defaults.
/// </summary>
public class ScannerOptions
{
    public bool IsUserOptions { get; set; }
    public string OptionsJson { get; set; }
}
