/*
 * Scan image bytes and content type, together with the blank type, subtype, subject code and page
 * number, as GetScanWithFileAsync returns.
 */
using Kim.Common.Infrastructure.Enums;

namespace Scan.Application.Contracts.Models;

public class ScanWithFile
{
    public Guid Id { get; set; }
    public BlankBarcodeType Type { get; set; }
    public FormStationCodes SubType { get; set; }
    public int SubjectCode { get; set; }
    public int PageNo { get; set; }
    public byte[] Data { get; set; }
    public string ContentType { get; set; }
}
