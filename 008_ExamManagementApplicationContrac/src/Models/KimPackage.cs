/*
 * Package of Kim files identified by a Guid, with an Order number.
 */
namespace ExamManagement.Application.Contracts.Models;

public class KimPackage
{
    public Guid PackageId { get; set; }

    public int Order { get; set; }

    public List<Kim>? Kims { get; set; }
}
