/*
 * Pairs a scan id with a new position; ChangeScansOrderAsync takes a list of these.
 */
namespace Scan.Application.Contracts.Models;

public class ScanOrder
{
    public Guid Id { get; set; }
    public int Order { get; set; }
}
