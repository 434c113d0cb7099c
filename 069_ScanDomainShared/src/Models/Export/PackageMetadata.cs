/*
 * Top-level metadata for an export package: the file type, creation date, location and subject
 * codes, exam date and type, the auditorium record and its change log.
 */
using Kim.Common.Infrastructure.Enums;
using Scheduler.Core.Enums;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Scan.Domain.Shared.Models.Export;

public class PackageMetadata
{
    public PackageMetadata()
    {
        // Starts as an empty list, so a package with no changes serialises to an empty array
        // instead of null.
        AuditoriumChangeLog = new List<AuditoriumLog>();
    }

    public TypeFile File { get; set; }
    public DateTime CreateDate { get; set; }
    public int RegionCode { get; set; }
    public int MsuCode { get; set; }
    public int StationCode { get; set; }
    public int ComputerNumber { get; set; }
    public int SubjectCode { get; set; }
    public DateTime ExamDate { get; set; }
    /// <summary>
    /// ExamType is written as its enum member name instead of its number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ExamType ExamType { get; set; }

    public Auditorium Auditorium { get; set; }

    public List<AuditoriumLog> AuditoriumChangeLog { get; set; }
}
