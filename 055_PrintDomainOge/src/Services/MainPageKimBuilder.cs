/*
 * Stamps a booklet main page template with the kim number as a watermark, two barcodes and a large
 * heading, and adds a copy number line when an order is given, returning the result as PDF bytes.
 */
using Shared.Domain.Contracts.Pdf;
using Print.Domain.Shared.Services;

namespace Print.Domain.Oge.Services;

internal class MainPageKimBuilder : IMainPageKimBuilder
{
    private readonly IPdfBuilder _pdfBuilder;

    public MainPageKimBuilder(IPdfBuilder pdfBuilder)
    {
        _pdfBuilder = pdfBuilder;
    }

    public byte[] Build(int? order, string kimNumber, byte[] template)
    {
        _pdfBuilder
            .Load(template)
            .AddWaterMark(kimNumber)
            .AddBarcode(kimNumber, 800, 230, true, true, 2, false)
            .AddBarcode(kimNumber, 590, 20, true, false, 2, false)
            .AddText($"КИМ № {kimNumber}", 795, 570, true, 32);

        // A null order leaves out the copy-number line.
        if (order != null)
            _pdfBuilder.AddText($"Экземпляр № {order}", 550, 580, false, 16)
                ;

        return _pdfBuilder.ToByteArray();
    }
}
