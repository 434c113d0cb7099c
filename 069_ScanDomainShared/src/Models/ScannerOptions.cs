/*
 * A named set of scanner options; Options is typed as object, so its structure is not fixed here.
 */
using System.Text.Json.Serialization;

namespace Scan.Domain.Shared.Models;

public class ScannerOptions
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("options")]
    public object Options { get; set; }
}
