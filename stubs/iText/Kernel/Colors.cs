// Replaces part of iText 7 (iText.Kernel.Colors): RGB colours.
using PdfSharp.Drawing;

namespace iText.Kernel.Colors;

public class Color
{
    internal Color(int r, int g, int b) => X = XColor.FromArgb(r, g, b);

    internal XColor X { get; }
}

public class DeviceRgb : Color
{
    public DeviceRgb(int r, int g, int b) : base(r, g, b) { }
}

public static class ColorConstants
{
    public static readonly Color BLACK = new DeviceRgb(0, 0, 0);
    public static readonly Color WHITE = new DeviceRgb(255, 255, 255);
}
