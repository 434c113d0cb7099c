using System.ComponentModel.DataAnnotations.Schema;
using Kim.Common.Infrastructure.Enums.Common;
using PrintDbo.Domain.Shared.Enums;

namespace PrintDbo.Domain.Shared.Entities;

/// <summary>
/// An uploaded DBO2 key: the station it was issued for and the blank numbers it allocates.
/// </summary>
public class Dbo2Key
{
    public int Id { get; set; }
    public string FileName { get; set; }
    public DateTime UploadDate { get; set; }
    public bool IsDeleted { get; set; }
    public bool IsStandardWaveType { get; set; }
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public string ComputerUniqueHash { get; set; }
    public List<Dbo2Number> Dbo2Numbers { get; set; } = new();
}

/// <summary>
/// One blank number of a key; PrintRequestId is set once a print request takes it.
/// </summary>
public class Dbo2Number
{
    public int Id { get; set; }
    public int Dbo2KeyId { get; set; }
    public Dbo2Key Dbo2Key { get; set; }
    public string Number { get; set; }
    public BlankKind BlankKind { get; set; }
    public int? PrintRequestId { get; set; }
}

public class Dbo2PrintRequest
{
    public int Id { get; set; }
    public int Dbo2KeyId { get; set; }
    [ForeignKey(nameof(Dbo2KeyId))]
    public Dbo2Key Key { get; set; }
    public BlankKind BlankKind { get; set; }
    public PrintStatus Status { get; set; }
    public DateTime CreateDate { get; set; }
    public DateTime? ConfirmDate { get; set; }
    [ForeignKey(nameof(Dbo2Number.PrintRequestId))]
    public List<Dbo2Number> Numbers { get; set; } = new();
}
