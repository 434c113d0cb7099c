/*
 * Pairs a blank's QR and EAN-13 strings with its type, subtype, page number and page count.
 */
using Kim.Common.Infrastructure.Enums;

namespace Scan.Domain.Shared.Models;

public class BlankType
{
    public string Qr { get; set; }
    public string Ean13 { get; set; }
    public BlankBarcodeType Type { get; set; }
    public FormStationCodes SubType { get; set; }
    public int PageNo { get; set; }
    public int PageCount { get; set; }
}
