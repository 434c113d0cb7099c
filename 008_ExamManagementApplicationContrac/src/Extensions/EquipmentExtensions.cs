/*
 * Checks that a configured Equipment record exists for a given device type and throws an
 * InvalidOperationException with a Russian message when it does not.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Extensions;

public static class EquipmentExtensions
{
    public static void ThrowIfNull(this EquipmentType item, IEnumerable<Equipment> values)
    {
        // A null sequence makes FirstOrDefault throw ArgumentNullException, and an empty sequence
        // counts as missing.
        if (values.FirstOrDefault(x => x.EquipmentType == item) == null)
            item.Throw();
    }

    private static void Throw(this EquipmentType item)
    {
        switch (item)
        {
            case EquipmentType.Printer:
                throw new InvalidOperationException("Принтер не настроен.");

            case EquipmentType.Scanner:
                throw new InvalidOperationException("Сканер не настроен.");

            case EquipmentType.Audio:
                throw new InvalidOperationException("Не настроено устройство воспроизведения.");

            // Types without a case, such as AudioDevice or MagneticReader, return silently, so
            // ThrowIfNull never fails for them.
            default:
                return;
        }
    }
}
