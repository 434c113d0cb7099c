/*
 * Input for printing or generating a PDF: a count and an IsChina flag.
 */
namespace PrintDbo.Application.Contracts.Models;

public class PrintRequest
{
    public int Count { get; set; }

    public bool IsChina { get; set; }
}
