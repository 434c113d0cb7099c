/*
 * Describes a scanner device. JsonPropertyName fixes lowercase keys such as name and index, so the
 * JSON shape stays the same whatever naming policy the serializer uses.
 */
using System.Text.Json.Serialization;

namespace Scan.Application.Contracts.Models;

public class Scanner
{
    [JsonPropertyName("name")] public string Name { get; set; }

    [JsonPropertyName("vendor")] public string Vendor { get; set; }

    [JsonPropertyName("model")] public string Model { get; set; }

    [JsonPropertyName("type")] public string Type { get; set; }

    [JsonPropertyName("index")] public int Index { get; set; }
}
