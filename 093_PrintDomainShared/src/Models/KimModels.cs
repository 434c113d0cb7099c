using Kim.Common.Infrastructure.Enums;

namespace Print.Domain.Shared.Models;

/// <summary>
/// One blank of a KIM set: its type, barcode, linked barcode and PDF template.
/// </summary>
public class KimBlank
{
    public BlankBarcodeType BlankType { get; set; }
    public string Barcode { get; set; }
    public string LinkedBarcode { get; set; }
    public string UiLinkedBarcode { get; set; }
    public byte[] Template { get; set; }
}

/// <summary>
/// A KIM read for printing: its blanks in page order, the cover page and the check page.
/// </summary>
public class KimStructure
{
    public string KimNumber { get; set; }
    public string VariantCode { get; set; }
    public int? Order { get; set; }
    public byte[] KimPage { get; set; }
    public byte[] CheckPage { get; set; }
    public BlankBarcodeType BrBlankType { get; set; }
    public string BrNumber { get; set; }
    public List<KimBlank> Blanks { get; set; } = new();
}

public class KimPdf
{
    public string KimNumber { get; set; }
    public string BrNumber { get; set; }
    public BlankBarcodeType BrBlankType { get; set; }
    public int PageCount { get; set; }
    public byte[] Pdf { get; set; }
}

public class NextKimInfo
{
    public int Order { get; set; }
    public string KimNumber { get; set; }
}
