namespace Voice.Domain.Shared.Services;

using Enums;

/// <summary>
/// Получение инструкций в виде документа
/// </summary>
public interface IInstructionSource
{
    /// <summary>
    /// Получение инструкции
    /// </summary>
    /// <param name="subjectCode">Код предмета</param>
    /// <param name="isOvz">Признак поставновки кима</param>
    /// <param name="theme">Тема инструкции</param>
    /// <returns>Инструкция в формате pdf</returns>
    Task<byte[]> Get(int subjectCode, bool isOvz, InstructionTheme theme);
}
