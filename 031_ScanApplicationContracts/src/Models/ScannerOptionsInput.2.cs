namespace Scan.Application.Contracts.Models;

/// <summary>
/// Vendor and model plus key-value option entries, the input of SaveUserScannerOptionsAsync.
/// </summary>
public class ScannerOptionsInput
{
    public string Vendor { get; set; }
    public string Model { get; set; }
    public List<KeyValuePair> Options { get; set; }
}
