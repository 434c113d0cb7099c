/*
 * Builds a check page. It loads the given template, watermarks it with the KIM number, writes the
 * KIM and BR numbers in large text and, if a copy number is given, adds it. It returns the PDF
 * bytes.
 */
using Shared.Domain.Contracts.Pdf;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

internal class CheckPageKimBuilder : ICheckPageKimBuilder
{
    private readonly IPdfBuilder _pdfBuilder;

    public CheckPageKimBuilder(IPdfBuilder pdfBuilder)
    {
        _pdfBuilder = pdfBuilder;
    }

    public byte[] Build(int? order, string kimNumber, string brNumber, byte[] template)
    {
        _pdfBuilder
            .Load(template)
            .AddWaterMark(kimNumber)
            .AddText("КИМ № " + kimNumber, 100, 500, false, 50)
            .AddText("БР № " + brNumber, 100, 430, false, 50);

        // When order is null the copy-number line is left off.
        if (order is not null)
        {
            _pdfBuilder.AddText($"Экземпляр № {order}", 550, 580, false, 16);
        }

        return _pdfBuilder.ToByteArray();
    }        
}
