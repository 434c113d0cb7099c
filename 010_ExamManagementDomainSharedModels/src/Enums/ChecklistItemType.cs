/*
 * Enum of checklist items, stored as integers in the ChecklistItemType column of Checklists, so
 * changing a number changes the meaning of rows already saved. Each Description attribute holds
 * the item's Russian label.
 */
using System.ComponentModel;

namespace ExamManagement.Domain.Shared.Enums
{
    /// <summary>
    /// Same names and values as ExamManagement.Application.Contracts.Enums.ChecklistItemType;
    /// the values give the order of the checklist.
    /// </summary>
    public enum ChecklistItemType
    {
        /// <summary>
        /// Value 1 is the item the schema seeds as the station-wide checklist row with no module.
        /// </summary>
        [Description("Проверка системного времени")] SysDateTimeChecked = 1,
        [Description("Версия модуля")] ModuleVersion = 5,
        [Description("Интернет-пакет")] INTERNET_PACKAGE_VALID = 6,
        [Description("Пароль интернет-пакета")] CHECK_INTERNET_PACKAGE_PASSWORD = 7,
        [Description("Аудитория")] AuditoriumCode = 10,
        [Description("Тип использования")] Reserve = 20,
        [Description("Станция в локальной группе")] AddArmWorkStationInLocalGroup = 25,
        [Description("Код активации")] ActivationCode = 26,
        [Description("Принтер")] Printer = 30,
        [Description("Тестовая печать")] TestPrint = 40,
        [Description("Тестовый комплект")] TestCopy = 41,
        [Description("Протокол 01-01")] PrintProtocol0101 = 45,
        [Description("Сканер")] Scanner = 50,
        [Description("Тестовое сканирование")] TestScan = 60,
        [Description("Воспроизведение аудио")] PlayAudio = 70,
        [Description("Аудиоустройства")] AudioEquipments = 71,
        [Description("Устройство воспроизведения")] AudioDevice = 72,
        [Description("Рабочая папка и регистрация ПО")] FolderAndSoftware = 73,
        [Description("Технический КИМ")] TestVoice = 75,
        [Description("Паспорт станции")] Passport = 76,
        [Description("Пакет сертификатов")] CertificatePackage = 80,
        [Description("Пакет сертификатов специалистов РЦОИ")] PrepareCpForTesting = 81,
        [Description("Проверка токена")] Token = 90,
        /// <summary>
        /// Identifier kept in Cyrillic as it stands; its value 91 places it between Token (90) and
        /// TokenFile (95).
        /// </summary>
        [Description("Подключение токена")] ПодключениеТокенаПоЗаявкеНаВыдачуТокена = 91,
        /// <summary>
        /// Shares its Description text with Token, so the label alone cannot tell the two apart;
        /// only the values 90 and 95 differ.
        /// </summary>
        [Description("Проверка токена")] TokenFile = 95,
        [Description("Протокол")] Protocol = 100,
        [Description("Акт готовности")] Act = 110,
        /// <summary>
        /// At 111 it has the highest value, so it comes last when items are sorted by value.
        /// </summary>
        [Description("Акт технической готовности")] ActSystemStatus = 111
    }
}
