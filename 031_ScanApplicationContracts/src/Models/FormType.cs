/*
 * Describes a form type by code, description, page count and page number; IFormTypeBuilder returns
 * lists of these.
 */
namespace Scan.Application.Contracts.Models;

public class FormType
{
    public int Code { get; set; }
    public string Description { get; set; }
    public int PageCount { get; set; }
    public int PageNumber { get; set; }
}
