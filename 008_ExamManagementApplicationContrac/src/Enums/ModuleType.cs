/*
 * Lists module and mode kinds that users see through their Russian Description labels. ExamModule,
 * ExamModuleGridItem and ExamModuleItem carry this type, and IFinishExamService filters by it.
 * Only PrintAndScan has an explicit value. Every later member takes the previous value plus one,
 * which gives 1 through 51 in declaration order.
 */
using System.ComponentModel;

namespace ExamManagement.Application.Contracts.Enums;

public enum ModuleType
{
    /// <summary>
    /// Starting at 1 leaves 0 unnamed, so default(ModuleType) matches no member. For example, Kege
    /// is 4 and OgeScan is 51.
    /// </summary>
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
    CheckVoice,

    /// <summary>
    /// Inserting or removing a member anywhere above this line shifts the number of every member
    /// below it. For example, adding one member before Individual moves it from 9 to 10.
    /// </summary>
    [Description("Индивидуальный")] Individual,
    [Description("Групповой")] Group,
    [Description("Персональный")] Personal,
    [Description("Общая аудитория")] AuditoryCommon,
    [Description("Отчет о соответствии")] AccordanceReport,
    [Description("Основное тестирование")] MainTesting,
    [Description("Онлайн")] Online,
    [Description("Веб-камера")] WebCamera,
    [Description("Видеозапись")] Video,
    [Description("Регистрация")] Register,
    [Description("Устная часть")] Speaking,
    [Description("Компьютерная форма")] Computer,
    [Description("Чек-лист")] Checklist,
    [Description("Микрофон")] Microphone,
    [Description("Поиск лица")] SearchFace,
    [Description("Результат проверки")] VerificationResult,
    [Description("Данные документов")] DocumentsData,
    [Description("Рассадка")] Positions,
    [Description("Контроль взгляда")] Eyes,
    [Description("Контроль положения головы")] HeadPositionsCheck,
    [Description("Апелляция")] AppealStatement,
    [Description("Модерация")] Moderation,
    [Description("Модуль остановлен")] ModuleStopped,
    [Description("Пересдача")] ReExam,
    [Description("Загрузка заявлений")] LoadApplicationsOffline,
    [Description("Штаб")] Staff,
    [Description("Устный экзамен")] Oral,
    [Description("Письменный экзамен")] Written,
    [Description("Мобильный")] Mobile,
    [Description("Задание")] Puzzle,
    [Description("Сканирование")] Scanning,
    [Description("Печать")] Printing,
    [Description("СГИА")] Sgia,
    [Description("Регион")] Region,
    [Description("Хранилище")] Hstore,
    [Description("Комиссия")] OUGE_COMMISSION,
    [Description("Аудитория")] Auditorium,
    [Description("Мониторинг экзамена")] ExamMonitoring,
    [Description("Сканирование РПИ")] RPIScanning2018,
    [Description("ВУЗ")] Vuz,
    [Description("ОГЭ")] OgeMainSocial,
    [Description("Импорт ГИА-9")] ImportGia9,
    /// <summary>
    /// New members belong after OgeScan, so the existing numbers stay unchanged.
    /// </summary>
    [Description("Сканирование ОГЭ")] OgeScan
}
