/*
 * Fills a main-page template through the injected PDF builder with a watermark, two barcodes and a
 * rotated KIM number caption. It adds a copy number only when an order is given, then returns the
 * resulting bytes.
 */
using Print.Domain.Shared.Services;
using Shared.Domain.Contracts.Pdf;

namespace Print.Domain.Ege.Services;

internal class MainPageKimBuilder : IMainPageKimBuilder
{
    private readonly IPdfBuilder _pdfBuilder;

    public MainPageKimBuilder(IPdfBuilder pdfBuilder)
    {
        _pdfBuilder = pdfBuilder;
    }

    public byte[] Build(int? order, string kimNumber, byte[] template)
    {
        // The chain and the later AddText act on the same _pdfBuilder instance, so the optional
        // copy line lands in the document that ToByteArray returns.
        _pdfBuilder
            .Load(template)
            .AddWaterMark(kimNumber)
            .AddBarcode(kimNumber, 800, 230, true, true, 2, false)
            .AddBarcode(kimNumber, 590, 20, true, false, 2, false)
            .AddText($"КИМ № {kimNumber}", 795, 570, isRotate90: true, fontSize: 32);
            
        // With a null order, the copy line is left off.
        if (order.HasValue)
            _pdfBuilder.AddText($"Экземпляр № {order}", 550, 580, isRotate90: false, fontSize: 16);

        return _pdfBuilder.ToByteArray();
    }
}
