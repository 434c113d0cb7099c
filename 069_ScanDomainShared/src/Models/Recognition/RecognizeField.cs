using System.Collections.Generic;

namespace Scan.Domain.Shared.Models.Recognition;

/// <summary>
/// Распознанные фрагменты
/// </summary>
public class RecognizeField
{
    /// <summary>
    /// Название фрагмента
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Изображение фрагмента
    /// </summary>
    public byte[] Image { get; set; }

    /// <summary>
    /// Список интерпретированных ячеек
    /// </summary>
    public List<RecognizeSymbol> Symbols { get; set; }
}
