/*
 * Option key and value pairs to store for a scanner identified by vendor and model.
 */
namespace Scan.Application.Contracts.Models;

public class ScannerOptionsInput
{
    public string Vendor { get; set; }
    public string Model { get; set; }
    public List<KeyValuePair> Options { get; set; }
}
