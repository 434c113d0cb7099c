// Replaces part of the outside Kim library: the enums of acts, protocols and registered software.
using System.ComponentModel;

namespace Kim.ProtocolEntities.Enums;

public enum StationVersion
{
    PK,
    PIA,
    Scan,
    OnlineModeUnifiedStateExam,
    UnifiedStateExamOvzOfflineMode
}

public enum SoftwareTypes
{
    [Description("Текстовый редактор")] TextEditor,
    [Description("Электронные таблицы")] Spreadsheet,
    [Description("Среда программирования")] ProgrammingEnvironment
}

public enum RegisterType
{
    [Description("Установлено на станции")] Installed,
    [Description("Портативная версия")] Portable
}

[Flags]
public enum ProgrammingLanguage
{
    [Description("Python")] Python = 1,
    [Description("C++")] Cpp = 2,
    [Description("C#")] CSharp = 4,
    [Description("Java")] Java = 8,
    [Description("Pascal")] Pascal = 16
}
