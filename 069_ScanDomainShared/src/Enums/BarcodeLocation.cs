namespace Scan.Domain.Shared.Enums;

[Flags]
public enum BarcodeLocation
{ 
    None = 0,
    Top = 1,
    Bottom = 2,
    Right = 4,
    Left = 8,
    TopLeft = 1 + 8,
    TopRight = 1 + 4,
    BottomLeft = 2 + 8,
    BottomRight = 2 + 4,
    // the corner areas the readers search, and the other names of the same places
    TopLeftQuad = TopLeft, TopRightQuad = TopRight, BottomLeftQuad = BottomLeft, BottomRightQuad = BottomRight,
    Bot = Bottom, BotLeft = BottomLeft, BotRight = BottomRight
}
