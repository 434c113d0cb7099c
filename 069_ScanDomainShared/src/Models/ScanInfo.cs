/*
 * A short scan description: blank type and subtype, subject code and page number.
 */
using Kim.Common.Infrastructure.Enums;

namespace Scan.Domain.Shared.Models;

public class ScanInfo
{
    public BlankBarcodeType BlankType { get; set; }
    public FormStationCodes BlankSubType { get; set; }
    public int SubjectCode { get; set; }
    public int PageNo { get; set; }
}
