/*
 * Holds an integer rectangle, given as X, Y, Width and Height, as input for cropping an image.
 */
namespace Scan.Application.Contracts.Models;

public class CropImageInput
{
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
}
