// Replaces part of iText 7 (iText.Layout.Borders): solid cell borders, or none.
namespace iText.Layout.Borders;

public abstract class Border
{
    public static readonly Border NO_BORDER = null;

    protected Border(float width) => Width = width;

    internal float Width { get; }
}

public class SolidBorder(float width) : Border(width);
