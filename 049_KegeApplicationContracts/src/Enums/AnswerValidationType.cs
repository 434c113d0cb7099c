namespace Kege.Application.Contracts.Enums;

/// <summary>
/// Тип встроенной цифровой валидации
/// </summary>
public enum AnswerValidationType
{
    /// <summary>
    ///Цифры
    /// </summary>
    Digits = 1,

    /// <summary>
    /// Цифры и знак "дефис"
    /// </summary>
    DigitsMinus = 2,

    /// <summary>
    /// Цифры, знак "дефис" и знак ","
    /// </summary>
    DigitsMinusComma = 3,

    /// <summary>
    /// Латинские буквы
    /// </summary>
    LatinLetters = 4,

    /// <summary>
    /// Латинские буквы и знак "дефис"
    /// </summary>
    LatinLettersHyphen = 5,

    /// <summary>
    /// Буквы кириллицы
    /// </summary>
    CyrillicLetters = 6,

    /// <summary>
    /// Буквы кириллицы и знак "дефис"
    /// </summary>
    CyrillicLettersHyphen = 7,

    /// <summary>
    /// Цифры и знак "пробел"
    /// </summary>
    DigitsSpace = 8
}
