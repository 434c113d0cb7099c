/*
 * Scanner options held as a JSON string, with a flag marking them as user options.
 */
namespace Scan.Application.Contracts.Models;

public class ScannerOptions
{
    public bool IsUserOptions { get; set; }
    public string OptionsJson { get; set; }
}
