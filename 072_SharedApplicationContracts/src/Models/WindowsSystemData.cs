/*
 * Carries Windows hardware and operating system identifiers, filled through the out parameter of
 * IUniqueHashManager.GetWindowsHash alongside the hash string it returns. Each property has a
 * DescriptionAttribute text that callers can read through reflection to label the value. All
 * values are strings, so numeric or date fields keep their raw text form.
 */
using System.ComponentModel;

namespace Shared.Application.Contracts.Models;

public class WindowsSystemData
{
    [Description("Универсальный уникальный идентификатор (UUID) для OS. UUID — это 128-разрядный идентификатор, который гарантированно отличается от других созданных UUID")]
    public string ComputerSystemProductUUID { get; set; }

    [Description("Серийный номер BIOS")]
    public string BiosSerialNumber { get; set; }

    [Description("Серийный номер материнской платы")]
    public string BaseBoardSerialNumber { get; set; }

    /// <summary>
    /// May hold two formatted DWORD values in one string, so it is compared as text rather than
    /// parsed as a single number.
    /// </summary>
    [Description("ID процессора. Если инструкция поддерживается, свойство содержит 2 (два) форматированных значения DWORD")]
    public string ProcessorId { get; set; }

    [Description("Серийный номер диска C")]
    public string WindowsSerialNumberDrive { get; set; }

    [Description("Идентификатор, который хранится в реестре и генерируется при установке Windows")]
    public string MachineGuid { get; set; }

    [Description("Информация о версии BIOS")]
    public string BiosVersion { get; set; }

    [Description("Имя и серийный номер диска, на котором установлена OS")]
    public string DiskDriveSerialNumber { get; set; }

    [Description("Серийный номер тома логического диска, на котором установлена OS")]
    public string LogicalDiskVolumeSerialNumber { get; set; }

    [Description("Заводской серийный номер логического диска, на котором установлена OS")]
    public string PhysicalMemorySerialNumber { get; set; }

    /// <summary>
    /// Kept as a string rather than DateTime, so any parsing or comparison falls to the caller.
    /// </summary>
    [Description("Дата установки OS")]
    public string OsInstallDate { get; set; }

    [Description("Информация о сетевом адаптере")]
    public string NetworkAdapterInfo { get; set; }
}
