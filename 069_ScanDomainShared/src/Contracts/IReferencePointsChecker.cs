/*
 * Returns a single pass or fail verdict for a recognition result.
 */
using Scan.Domain.Shared.Models.Recognition;

namespace Scan.Domain.Shared.Contracts;
public interface IReferencePointsChecker
{
    bool Check(RecognitionResult input);
}
