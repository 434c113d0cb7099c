using Print.Domain.Shared.Enums;

namespace Print.Application.Contracts.Models;

/// <summary>
/// A printer as the print calls take it: the CUPS destination name and instance.
/// </summary>
public class PrinterDto
{
    public string Name { get; set; }
    public string InstanceName { get; set; }
    public bool AcceptingJobs { get; set; }
}

public class PrintingOptionsDto
{
    public ColorType Color { get; set; }
    public QualityType Quality { get; set; }
    public SidesType Sides { get; set; }
    public OrientationType Orientation { get; set; }
    public int NumberOfCopies { get; set; }
}

/// <summary>
/// The printer saved in the station's equipment.
/// </summary>
public class Printer
{
    public string Name { get; set; }
    public string SysName { get; set; }
}

/// <summary>
/// A CUPS destination as the enumeration returns it.
/// </summary>
public class PrinterInfo
{
    public string Name { get; set; }
    public string Instance { get; set; }
    public bool IsDefault { get; set; }
    public List<PrinterOption> PrinterOptions { get; set; } = new();
}

public class PrinterOption
{
    public string Name { get; set; }
    public string Value { get; set; }
}
