/*
 * Result of binarization, adding nothing to the shared Result base.
 */
using RecognitionModule.Core.Models;

namespace RecognitionModule.Features.Binarization.Models
{
    public class BinarizationResult  : Result
    {
    }
}
