/*
 * Implements the reference-point check by returning true for any input without inspecting it.
 */
namespace Scan.Domain.Services;

using Shared.Contracts;
using Shared.Models.Recognition;

public class EmptyReferencePointsChecker : IReferencePointsChecker
{
    public bool Check(RecognitionResult input)
    {
        return true;
    }
}
