/*
 * Non-generic string key and value pair; ScannerOptionsInput and TestPageScanRequest carry scanner
 * options as lists of it.
 */
namespace Scan.Application.Contracts.Models;

public class KeyValuePair
{
    public string Key { get; set; }
    public string Value { get; set; }
}
