/*
 * Stamps a check page: it loads the template, watermarks it with the KIM number, writes the KIM
 * and БО1 numbers in large text and, when given, the copy number, then returns the PDF bytes.
 */
using Print.Domain.Shared.Services;
using Shared.Domain.Contracts.Pdf;

namespace Print.Domain.Oge.Services;

internal class CheckPagePageKimBuilder : ICheckPageKimBuilder
{
    private readonly IPdfBuilder _pdfBuilder;
    public CheckPagePageKimBuilder(IPdfBuilder pdfBuilder)
    {
        _pdfBuilder = pdfBuilder;
    }

    public byte[] Build(int? order, string kimNumber, string brNumber, byte[] template)
    {
        // Loads the template on every call, so each page starts from a fresh document.
        _pdfBuilder.Load(template)
            .AddWaterMark(kimNumber)
            .AddText("КИМ № " + kimNumber, 100, 500, false, 50)
            .AddText("БО1 № " + brNumber, 100, 430, false, 50);
        
        // A null order leaves the copy-number line off the page.
        if (order.HasValue)
        {
            _pdfBuilder.AddText($"Экземпляр № {order}", 550, 580, false, 16);
        }
        
        return _pdfBuilder.ToByteArray();
    }
}
