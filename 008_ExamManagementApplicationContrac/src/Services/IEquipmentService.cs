/*
 * Saves, reads and deletes Equipment records, looking them up by EquipmentType.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface IEquipmentService
{
    Task<Equipment> SaveEquipmentAsync(Equipment equipment);

    Task<Equipment?> GetEquipmentAsync(EquipmentType equipmentType);

    /// <summary>
    /// The array this returns can be passed to EquipmentType.ThrowIfNull to require a configured
    /// Printer, Scanner or Audio device.
    /// </summary>
    Task<Equipment[]> GetEquipmentAsync(IEnumerable<EquipmentType> equipmentType);

    /// <summary>
    /// Удалить оборудование.
    /// </summary>
    Task DeleteAsync(EquipmentType type);
}
