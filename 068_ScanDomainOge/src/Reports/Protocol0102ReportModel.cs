/*
 * Common report model for protocol 0102, extended with the scanner's name.
 */
using Reports.Domain.Contracts.Models;

namespace Scan.Domain.Oge.Reports;

public class Protocol0102ReportModel : ReportModel
{
    public string? Scanner { get; set; }
}
