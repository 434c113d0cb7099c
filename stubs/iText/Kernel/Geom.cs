// Replaces part of iText 7 (iText.Kernel.Geom): a rectangle in PDF points.
namespace iText.Kernel.Geom;

public class Rectangle(float x, float y, float width, float height)
{
    public Rectangle(float width, float height) : this(0, 0, width, height) { }

    public float GetX() => x;
    public float GetY() => y;
    public float GetWidth() => width;
    public float GetHeight() => height;
    public float GetLeft() => x;
    public float GetRight() => x + width;
    public float GetBottom() => y;
    public float GetTop() => y + height;
}
