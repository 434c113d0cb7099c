/*
 * String key and value pair, used for scanner option entries in ScannerOptionsInput rather than
 * the generic framework type.
 */
namespace Scan.Application.Contracts.Models;

public class KeyValuePair
{
    public string Key { get; set; }
    public string Value { get; set; }
}
