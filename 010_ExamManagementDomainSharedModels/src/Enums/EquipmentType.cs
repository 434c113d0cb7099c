/*
 * Enum of equipment kinds with implicit values, from Printer 0 to PrintSnmpScanner 7, stored in
 * Equipments.EquipmentType.
 */
using System.ComponentModel;

namespace ExamManagement.Domain.Shared.Enums
{
    /// <summary>
    /// Same names and values as ExamManagement.Application.Contracts.Enums.EquipmentType.
    /// </summary>
    public enum EquipmentType
    {
        [Description("Принтер")] Printer,
        [Description("Сканер")] Scanner,
        [Description("Аудио")] Audio,
        [Description("Аудиовыход")] AudioOutput,
        [Description("Микрофон")] AudioInput,
        [Description("Устройство воспроизведения")] AudioDevice,
        [Description("Считыватель")] MagneticReader,
        /// <summary>
        /// Last member. Appending after it keeps stored values unchanged, while inserting a member
        /// earlier shifts every later value.
        /// </summary>
        [Description("Сетевой сканер")] PrintSnmpScanner
    }
}
