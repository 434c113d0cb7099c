/*
 * One statistics row: a name and a count with an optional total, flags for level, blank and
 * filtering, and the ScanStats kind it counts.
 */
using Scan.Application.Contracts.Enums;
using System.Text.Json.Serialization;

namespace Scan.Application.Contracts.Models;

public class StatItem
{
    public string Name { get; set; }
    /// <summary>
    /// JsonIgnore keeps Order out of System.Text.Json output, so only code can read it.
    /// </summary>
    [JsonIgnore]
    public int Order { get; set; }
    public int Count { get; set; }
    public int? Total { get; set; }
    public bool IsBlankStat { get; set; }
    public bool IsSecondLevel { get; set; }
    public bool IsFilterable { get; set; }
    public ScanStats StatType { get; set; }
}
