/*
 * Blank orientation; Horizontal and Vertical are aliases for the Landscape and Portrait values.
 */
namespace Scan.Domain.Shared.Enums;

public enum BlankOrientationType
{
    Landscape,
    Portrait,
    Horizontal = Landscape,
    Vertical = Portrait
}
