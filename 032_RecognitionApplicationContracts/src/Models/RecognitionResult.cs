/*
 * Extends the module's result class of the same name with an alignment success flag and error
 * text; the alias keeps the two names apart.
 */
using ModuleRecognitionResult = RecognitionModule.Features.Recognition.Models.RecognitionResult;
namespace Recognition.Application.Contracts.Models;

public class RecognitionResult : ModuleRecognitionResult
{
    public bool AlignmentResult { get; set; }

    public string AlignmentError { get; set; }
}
