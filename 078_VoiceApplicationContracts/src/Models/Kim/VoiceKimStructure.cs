/*
 * Root of the KIM structure returned by IVoiceKimService.ReadKimStructure: tasks hold task items,
 * which hold answer slots.
 */
namespace Voice.Application.Contracts.Models.Kim;

public class VoiceKimStructure
{
    public string KimNumber { get; set; }
    /// <summary>
    /// ExamDate is a string here, not a DateTime as in the export models.
    /// </summary>
    public string ExamDate { get; set; }
    public string VariantCode { get; set; }
    public int SubjectCode { get; set; }
    public int DurationOvz { get; set; }
    public List<VoiceTaskStructure> Tasks { get; set; }
}
