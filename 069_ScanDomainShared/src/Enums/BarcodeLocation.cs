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
    BottomRight = 2 + 4
}
