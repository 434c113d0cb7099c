/*
 * Pairs a BlankBarcodeType value with a name; GetAllowedBlankTypesAsync returns lists of these.
 */
using Kim.Common.Infrastructure.Enums;

namespace Scan.Application.Contracts.Models;

public class BlankType
{
    public BlankBarcodeType Type { get; set; }
    public string Name { get; set; }
}
