/*
 * Carries hardware and operating system facts about a Linux machine, returned by
 * IUniqueHashManager.GetLinuxSystemData and IComputerInfoService.GetSysDataAsync. Each property
 * except CpuMHz carries a DescriptionAttribute text that callers can read through reflection or
 * TypeDescriptor, for example to label values in a report. Identifiers and summaries are kept as
 * raw strings, while measured quantities use nullable types.
 */
using System.ComponentModel;
using System.Drawing;

namespace Shared.Application.Contracts.Models;

public class LinuxSystemData
{
    [Description("Уникальный идентификатор компьютера локальной системы, который задается во время установки или загрузки. Идентификатор компьютера представляет собой один шестнадцатеричный 32-символьный идентификатор нижнего регистра, заканчивающийся новой строкой")]
    public string MachineID { get; set; }

    [Description("Имя хоста машины по умолчанию")]
    public string ProductName { get; set; }

    [Description("Уникальный идентификатор (ID) от и для Linux-машины")]
    public string SystemUuid { get; set; }

    [Description("Уникальный идентификатор (ID) файловой системы на системном диске Linux-машины")]
    public string FileSystemUuid { get; set; }

    [Description("Серийный номер диска с системой")]
    public string HddSerialNumber { get; set; }

    [Description("Серийный номер материнской платы.")]
    public string MotherboardSerialNumber { get; set; }

    [Description("Саммори по дисковому разбиению на машине. ")]
    public string SystemDrivesInfo { get; set; }

    /// <summary>
    /// Size comes from System.Drawing; null means the resolution was not obtained, unlike an empty
    /// 0x0 size.
    /// </summary>
    [Description("Разрешение экрана.")]
    public Size? ScreenResolution { get; set; }

    /// <summary>
    /// Nullable numbers let a reading that was not taken stay null rather than look like zero
    /// memory.
    /// </summary>
    [Description("Текущий объем оперативной памяти.")]
    public double? MemTotal { get; set; }

    [Description("Свободный объем оперативной памяти.")]
    public double? MemFree { get; set; }

    [Description("CPU")]
    public string ProcessorInfo { get; set; }

    /// <summary>
    /// Has no DescriptionAttribute, so any code that labels properties by description finds none
    /// for this one.
    /// </summary>
    public long? CpuMHz { get; set; }

    [Description("Количество ядер")]
    public int? Cores { get; set; }

    [Description("Информация о BIOS.")]
    public string BiosInfo { get; set; }

    [Description("Наименование ОС")]
    public string OsName { get; set; }

    [Description("Версия ОС")]
    public string OsVersion { get; set; }

    [Description("Архитектура")]
    public string Architecture { get; set; }

    [Description("CPU Id")]
    public string CpuId { get; set; }
}
