/*
 * Vendor and model of a scanner that was used.
 */
namespace Scan.Application.Contracts.Models;

public class UsedScanner
{
    public string Vendor { get; set; }
    public string Model { get; set; }
}
