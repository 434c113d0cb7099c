/*
 * A blank's page number together with its total page count.
 */
namespace Scan.Domain.Shared.Models;

public class PageInfo
{
    public int PageNo { get; set; }
    public int PageCount { get; set; }
}
