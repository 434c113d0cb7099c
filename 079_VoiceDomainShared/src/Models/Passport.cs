namespace Voice.Domain.Shared.Models;

/// <summary>
/// Паспорт
/// </summary>
public class Passport
{
    public string QualityDisplay { get; set; }
    public string Result { get; set; }

    /// <summary>
    /// Наличие программного обеспечения ПК
    /// </summary>
    public string Software { get; set; }

    /// <summary>
    /// Технические требования к ПК
    /// </summary>
    public string TechSpecks { get; set; }

    public string QualityMelody { get; set; }
    public string QualitySpeak { get; set; }
    public string Noise { get; set; }
    public string Interop { get; set; }
    public string Volume { get; set; }
    public string BackGroundMelody { get; set; }
}
