/*
 * Lists configurable device kinds with Russian labels. Values are implicit from 0, so Printer is
 * the default, and reordering the members renumbers them.
 */
using System.ComponentModel;

namespace ExamManagement.Application.Contracts.Enums;

public enum EquipmentType
{
    [Description("Принтер")]
    Printer,

    [Description("Сканер")]
    Scanner,

    [Description("Аудио")]
    Audio,

    [Description("Аудиовыход")]
    AudioOutput,

    [Description("Микрофон")]
    AudioInput,

    [Description("Устройство воспроизведения")] AudioDevice,
    [Description("Считыватель")] MagneticReader,
    [Description("Сетевой сканер")] PrintSnmpScanner
}
