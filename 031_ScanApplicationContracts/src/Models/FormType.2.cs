/*
 * Describes a scannable form by its code and description and its page number within a page count,
 * as GetFormTypes returns.
 */
namespace Scan.Application.Contracts.Models;

public class FormType
{
    public string Description { get; set; }
    public int PageNumber { get; set; }
    public int PageCount { get; set; }
    public int Code { get; set; }
}
