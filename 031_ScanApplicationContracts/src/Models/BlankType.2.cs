/*
 * Pairs a blank barcode type value with the display name shown for it.
 */
using Kim.Common.Infrastructure.Enums;

namespace Scan.Application.Contracts.Models;

public class BlankType
{
    public BlankBarcodeType Type { get; set; }
    public string Name { get; set; }
}
