/*
 * Carries a barcode height and width as floats, used by a barcode overload of the PDF builder.
 */
namespace Shared.Domain.Contracts.Pdf;

public class PdfBarcodeSize
{
    public float Height { get; set; }
    public float Width { get; set; }
}
