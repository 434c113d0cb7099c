/*
 * Vendor and model pair that identifies a scanner.
 */
namespace Scan.Application.Contracts.Models;

public class UsedScanner
{
    public string Vendor { get; set; }
    public string Model { get; set; }
}
