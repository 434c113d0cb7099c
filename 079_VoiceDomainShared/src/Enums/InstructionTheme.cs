namespace Voice.Domain.Shared.Enums;

/// <summary>
/// Тема инструкции
/// </summary>
public enum InstructionTheme
{
    /// <summary>
    /// По умолчанию
    /// </summary>
    Default = 0,

    /// <summary>
    /// Темная
    /// </summary>
    Dark = 1,

    /// <summary>
    /// Светлая
    /// </summary>
    Light = 2,
}
