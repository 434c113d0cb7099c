// Replaces part of the outside Kim library: the fields common to the station's acts and protocols.
using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities.Enums;
using Scheduler.Core.Enums;

namespace Kim.ProtocolEntities;

public abstract class ReportBase
{
    public ExamType ExamType { get; set; }
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int AuditoryCode { get; set; }
    public int SubjectCode { get; set; }
    public string SubjectName { get; set; }
    public int WaveCode { get; set; }
    public DateTime ExamDate { get; set; }
    public bool IsReserve { get; set; }
    public int PositionNumber { get; set; }
    public string Place { get; set; }
    public string SoftVersion { get; set; }
    public StationVersion StationVersion { get; set; }
    public ComputerInfo ComputerInfo { get; set; }
    public string ComputerUniqueHash { get; set; }
    public string ComputerUniqueValue { get; set; }
    public DateTime CreateDate { get; set; } = DateTime.Now;
}
