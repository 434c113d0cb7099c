/*
 * Outcome of a validation: a Success flag and the accumulated error text.
 */
namespace RecognitionModule.Features.Validation.Models;

internal class ValidationResult
{
    public bool Success { get; set; }

    public string Error { get; set; }
}
