namespace Scan.Application.Contracts.Models;

/// <summary>
/// Selects scanner options by vendor and model.
/// </summary>
public class ScannerOptionsRequest
{
    public string Vendor { get; set; }
    public string Model { get; set; }
}
