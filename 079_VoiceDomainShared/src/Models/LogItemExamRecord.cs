/*
 * Output of IVoiceApiLogItemParser.Parse: KIM number, variant, task number and duration.
 */
namespace Voice.Domain.Shared.Models;

public class LogItemExamRecord
{
    public string KimNumber { get; set; }

    public int Variant { get; set; }

    public int TaskNumber { get; set; }

    public TimeSpan Duration { get; set; }
}
