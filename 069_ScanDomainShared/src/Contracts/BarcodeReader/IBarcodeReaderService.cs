/*
 * Asynchronously finds the barcodes in raw image bytes and returns them as a list.
 */
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts.BarcodeReader;

public interface IBarcodeReaderService
{
    Task<List<Barcode>> FindBarcodeAsync(byte[] image);
}
