/*
 * Carries a scan id and an optional barcode string, read and saved through
 * INextBlankVerificationService.
 */
namespace Scan.Application.Contracts.Models;

public class Bo2VerificationModel
{
    public Guid ScanId { get; set; }
    public string? NextBlankBarocde { get; set; }
}
