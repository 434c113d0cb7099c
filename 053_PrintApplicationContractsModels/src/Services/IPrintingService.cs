using Print.Application.Contracts.Models;

namespace Print.Application.Contracts.Services;

/// <summary>
/// Sends documents to a printer and lists the printers. The host parameters name where the
/// printing library reports its errors; callers that have none leave them out.
/// </summary>
public interface IPrintingService
{
    void Print(PrinterDto printer, PrintingOptionsDto options, string fileName, byte[] fileContent, string hostUrlParam = null, string hostErrorPathParam = null);

    void Print(PrinterDto printer, PrintingOptionsDto options, string fileName, string filePath, string hostUrlParam, string hostErrorPathParam);

    void PerformEnumeration(string hostUrlParam, string hostEnumerationPathParam, string hostErrorPathParam, bool localOnly);

    List<PrinterDto> GetPrinters();
}
