namespace Scan.Domain.Shared.Models.Recognition;

/// <summary>
/// Интерпретированный символ
/// </summary>
public class RecognizeSymbol
{
    /// <summary>
    /// Порядковый номер (начиная с единицы)
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// Символ
    /// </summary>
    public string Value { get; set; }
    
    /// <summary>
    /// Вероятность соответствия [0,1]
    /// </summary>
    public double Prob { get; set; }

    /// <summary>
    /// Изображение символа
    /// </summary>
    public byte[] Image { get; set; }
}
