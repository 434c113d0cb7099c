/*
 * JSON shape for scanner options for one operating system, mapped to the lowercase keys os and
 * options.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Scan.Domain.Shared.Models;

public class OptionsContainer
{
    [JsonPropertyName("os")]
    public string Os { get; set; }

    [JsonPropertyName("options")]
    public List<ScannerOptions> Options { get; set; }
}
