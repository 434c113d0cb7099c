/*
 * Groups Kim items under a package Guid and an Order number; Kims starts null.
 */
namespace FullPackage.Domain.Shared.Models;

public class KimPackage
{
    public Guid PackageId { get; set; }
    public int Order { get; set; }
    public List<Kim> Kims { get; set; }
}
