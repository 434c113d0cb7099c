/*
 * Holds one detected barcode: its status, type, position on the page and decoded text.
 */
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Shared.Models;

public class Barcode
{
    public BarcodeStatus Status { get; set; }

    public BarcodeType Type { get; set; }

    public BarcodeLocation Location { get; set; }

    public string Value { get; set; }
}
