/*
 * Raw file bytes with their content type, returned when a scan image or grid template is fetched.
 */
namespace Scan.Application.Contracts.Models;

public class ScanFile
{
    public byte[] Data { get; set; }
    public string ContentType { get; set; }
}
