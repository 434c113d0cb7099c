/*
 * Links a scan id to the NextBlankBarocde string that INextBlankVerificationService lists and
 * saves.
 */
namespace Scan.Application.Contracts.Models;

public class Bo2VerificationModel
{
    public Guid ScanId { get; set; }
    public string NextBlankBarocde { get; set; }
}
