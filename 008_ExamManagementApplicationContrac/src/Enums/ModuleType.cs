using System.ComponentModel;

namespace ExamManagement.Application.Contracts.Enums;

public enum ModuleType
{
    [Description("Печать и сканирование в аудитории")]
    PrintAndScan = 1,

    [Description("Печать в аудитории")]
    Print,

    [Description("Запись устных ответов")]
    Voice,

    [Description("Проведение КЕГЭ")]
    Kege,

    [Description("Сканирование в штабе")]
    Scan,

    [Description("Проверка ЭМ (печать)")]
    CheckPrint,

    [Description("Проверка ЭМ (КЕГЭ)")]
    CheckKege,

    [Description("Проверка ЭМ (запись)")]
    CheckVoice
}
