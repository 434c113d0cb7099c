// Replaces part of the outside Kim library: the key file of an exam (read with IBSerializer).
using Kim.Crypto.Interfaces.Entities;

namespace Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;

public class KeyExchangeMetadata
{
    public DateTime ExamDate { get; set; }
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public List<KeyExchange> KeyExchanges { get; set; } = new();
    public List<AuditoryPlanning> AuditoiesInfo { get; set; } = new();
}

/// <summary>One subject's session key for one auditorium computer, wrapped for each receiver token.</summary>
public class KeyExchange
{
    public int SubjectCode { get; set; }
    public int AuditoryCode { get; set; }
    public string ComputerUniqueHash { get; set; }
    public List<ExportedKey> Receivers { get; set; } = new();
    public List<PackageNumber> PackageNumbers { get; set; }
}

public class PackageNumber
{
    public string KimNumber { get; set; }
}

public class AuditoryPlanning
{
    public int AuditoryCode { get; set; }
    public int SubjectCode { get; set; }
    public int ParticipantCount { get; set; }
    public bool IsPreparation { get; set; }
}
