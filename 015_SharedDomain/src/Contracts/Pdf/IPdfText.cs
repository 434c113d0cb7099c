/*
 * Holds one text fragment and whether it is marked bold, for use as a phrase in the builder.
 */
namespace Shared.Domain.Contracts.Pdf;

public class IPdfText
{
    public string Text { get; set; }
    public bool IsBold { get; set; }
}
