/*
 * Configured device record that IEquipmentService keys by EquipmentType. A new instance defaults
 * to Printer because that member is 0.
 */
using ExamManagement.Application.Contracts.Enums;

namespace ExamManagement.Application.Contracts.Models;

public class Equipment
{
    public EquipmentType EquipmentType { get; set; }

    public string Name { get; set; } = null!;

    public string SysName { get; set; } = null!;

    public string? Manufacture { get; set; }

    public string? Model { get; set; }

    public double? Volume { get; set; }

    public DateTime ChangeDate { get; set; }
}
