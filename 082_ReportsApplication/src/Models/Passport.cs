using Reports.Domain.Contracts.Models;

namespace Reports.Application.Models;

/// <summary>
/// The station passport and the technical checks as a report shows them.
/// </summary>
public class Passport : IPassportReportModel
{
    public string QualityDisplay { get; set; }
    public string Result { get; set; }
    public string Software { get; set; }
    public string TechSpecks { get; set; }
    public string QualityMelody { get; set; }
    public string QualitySpeak { get; set; }
    public string Noise { get; set; }
    public string Interop { get; set; }
    public string Volume { get; set; }
    public string BackGroundMelody { get; set; }
    public string SaveAnswers { get; set; }
    public string SaveAttachments { get; set; }
}
