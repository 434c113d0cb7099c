/*
 * Holds free and total memory, core count, OS name and processor details of a machine;
 * Protocol0103ReportModel carries it into its report.
 */
namespace Voice.Domain.Shared.Models;

/// <summary>
/// Информация об компьютере
/// </summary>
public class ComputerInfo
{
    public double MemFree { get; set; }
    public double MemTotal { get; set; }
    public int Cores { get; set; }
    public string OsName { get; set; }
    public string CpuGHz { get; set; }
    public string ProcessorInfo { get; set; }
}
