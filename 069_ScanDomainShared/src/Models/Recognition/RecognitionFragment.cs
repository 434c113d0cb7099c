/*
 * A named image fragment produced during recognition.
 */
namespace Scan.Domain.Shared.Models.Recognition;

public class RecognitionFragment
{
    public string Name { get; set; }
    public byte[] Image { get; set; }
}
