/*
 * Holds a success flag, error text and the field areas, which default to an empty list.
 */
namespace RecognitionModule.Features.Utilities.Coordinates.Models;

public class RecognitionAreaResult
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public List<RecognitionArea> Fields { get; set; } = new();
}
