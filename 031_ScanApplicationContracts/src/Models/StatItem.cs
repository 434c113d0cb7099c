/*
 * One statistics row: a name, a count with an optional total, flags for blank stats, second-level
 * nesting and filtering, and its ScanStats category.
 */
using System.Text.Json.Serialization;
using Scan.Application.Contracts.Enums;

namespace Scan.Application.Contracts.Models;

public class StatItem
{
    public string Name { get; set; }
    /// <summary>
    /// Order is JsonIgnore, so it only sorts rows in process and is 0 after deserialization.
    /// </summary>
    [JsonIgnore] public int Order { get; set; }
    public int Count { get; set; }
    public int? Total { get; set; }
    public bool IsBlankStat { get; set; }
    public bool IsSecondLevel { get; set; }
    public bool IsFilterable { get; set; }
    public ScanStats StatType { get; set; }
}
