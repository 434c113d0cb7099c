using System;

namespace Scan.Domain.Shared.Models.Reports;

public class ScanSessionInfo
{
    /// <summary>
    /// Время начала сканирования
    /// </summary>
    public DateTime BeginScan { get; set; }
    /// <summary>
    /// Время окончания сканирования
    /// </summary>
    public DateTime EndScan { get; set; }
}
