/*
 * Test page scan request: the scanner plus the option pairs to apply.
 */
namespace Scan.Application.Contracts.Models;

public class TestPageScanRequest
{
    public Scanner Scanner { get; set; }
    public List<KeyValuePair> Options { get; set; }
}
