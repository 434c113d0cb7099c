/*
 * Accepts a recognition result only if its alignment method is the exact string "Reference points"
 * and it is marked successful. A null input yields false.
 */
namespace Scan.Domain.Services;

using Shared.Contracts;
using Shared.Models.Recognition;

public class ReferencePointsChecker : IReferencePointsChecker
{
    public bool Check(RecognitionResult input)
    {
        return input is { AlignmentMethod: "Reference points", Success: true };
    }
}
