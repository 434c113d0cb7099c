// Replaces part of iText 7 (iText.Kernel.Pdf.Extgstate): the namespace only, which a caller imports and doesn't use.
namespace iText.Kernel.Pdf.Extgstate;

public class PdfExtGState { }
