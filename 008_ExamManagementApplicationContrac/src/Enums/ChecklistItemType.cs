using System.ComponentModel;

namespace ExamManagement.Application.Contracts.Enums;

public enum ChecklistItemType
{
    [Description("Проверка системного времени")]
    SysDateTime = 1,

    [Description("Версия модуля")]
    ModuleVersion = 5,

    [Description("Аудитория")]
    AuditoriumCode = 10,

    [Description("Тип использования")]
    Reserve = 20,

    [Description("Код активации")]
    ActivationCode = 26,

    [Description("Принтер")]
    Printer = 30,

    [Description("Тестовая печать")]
    TestPrint = 40,

    [Description("Сканер")]
    Scanner = 50,

    [Description("Тестовое сканирование")]
    TestScan = 60,

    [Description("Воспроизведение аудио")]
    PlayAudio = 70,

    [Description("Аудиоустройства")]
    AudioEquipments = 71,

    [Description("Рабочая папка и регистрация ПО")]
    FolderAndSoftware = 73,

    [Description("Технический КИМ")]
    TestVoice = 75,

    [Description("Пакет сертификатов")]
    CertificatePackage = 80,

    [Description("Проверка токена")]
    Token = 90,

    [Description("Проверка токена")]
    TokenFile = 95,

    [Description("Протокол")]
    Protocol = 100,

    [Description("Акт готовности")]
    Act = 110
}
