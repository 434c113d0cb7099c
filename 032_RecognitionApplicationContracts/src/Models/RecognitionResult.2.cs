/*
 * Extends the recognition module's result with an alignment success flag and its error text.
 */
namespace Recognition.Application.Contracts.Models;

public class RecognitionResult : RecognitionModule.Features.Recognition.Models.RecognitionResult
{
    public RecognitionResult()
    {
    }

    public bool AlignmentResult { get; set; }

    public string AlignmentError { get; set; }
}
