using RecognitionModule.Core.Models;

namespace RecognitionModule.Features.Alignment.Models;

/// <summary>
/// Результат выравнивания
/// </summary>
public class AlignmentResult : Result
{
    /// <summary>
    /// Отношение выравнивания
    /// </summary>
    public double AlignmentRatio { get; set; }
    /// <summary>
    /// Метод выравнивания
    /// </summary>
    public string AlignmentMethod { get; set; }
}
