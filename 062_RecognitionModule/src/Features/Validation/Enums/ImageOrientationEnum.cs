/*
 * Names the three orientations an image can have: portrait, landscape, square.
 */
namespace RecognitionModule.Features.Validation.Enums;

/// <summary>Ориентация изображения</summary>
internal enum ImageOrientationEnum
{
    Portrait,
    Landscape,
    Square
}
