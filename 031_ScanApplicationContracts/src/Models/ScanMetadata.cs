/*
 * Editable metadata for one scan: blank type and subtype, blank name, bad-format text, comment,
 * order and rotation, plus a flag telling whether the EAN was changed.
 */
using Kim.Common.Infrastructure.Enums;

namespace Scan.Application.Contracts.Models;

public class ScanMetadata
{
    public Guid Id { get; set; }
    public BlankBarcodeType Type { get; set; }
    public FormStationCodes SubType { get; set; }
    public string BlankName { get; set; }
    public string BadFormat { get; set; }
    public string Comment { get; set; }
    public int Order { get; set; }
    public int Rotation { get; set; }
    public bool EanWasChanged { get; set; }
}
