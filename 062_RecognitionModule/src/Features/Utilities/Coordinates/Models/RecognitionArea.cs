/*
 * Pairs a field name with its rectangle on the form image.
 */
using System.Drawing;

namespace RecognitionModule.Features.Utilities.Coordinates.Models;

public class RecognitionArea
{
    public string FieldName { get; set; }
    public Rectangle Rectangle { get; set; }
}
