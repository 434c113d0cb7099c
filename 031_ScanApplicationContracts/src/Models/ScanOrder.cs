/*
 * Pairs a scan id with an integer order value.
 */
namespace Scan.Application.Contracts.Models;

public class ScanOrder
{
    public Guid Id { get; set; }
    public int Order { get; set; }
}
