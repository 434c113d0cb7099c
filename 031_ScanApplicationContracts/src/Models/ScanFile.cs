namespace Scan.Application.Contracts.Models;

/// <summary>
/// File bytes with their content type, as returned by GetGridTemplateAsync.
/// </summary>
public class ScanFile
{
    public byte[] Data { get; set; }
    public string ContentType { get; set; }
}
