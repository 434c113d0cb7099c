namespace Scan.Application.Contracts.Models;

/// <summary>
/// Identifies a scanner device by its name, vendor, model and type, plus an index.
/// </summary>
public class Scanner
{
    public string Name { get; set; }
    public string Vendor { get; set; }
    public string Model { get; set; }
    public string Type { get; set; }
    public int Index { get; set; }
}
