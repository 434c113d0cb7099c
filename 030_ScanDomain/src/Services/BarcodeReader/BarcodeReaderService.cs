/*
 * Finds the barcodes on a scanned image by running the EAN-13 reader and then the QR reader on the
 * same bytes, and merges both results into one list.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Scan.Domain.BarcodeReaders;
using Scan.Domain.Shared.Contracts.BarcodeReader;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Services.BarcodeReader;

internal class BarcodeReaderService : IBarcodeReaderService
{
    private readonly ILogger<BarcodeReaderService> _logger;
    private readonly Ean13Reader _eanReader;
    private readonly QrReader _qrReader;
    private readonly IMapper _mapper;

    public BarcodeReaderService(Ean13Reader eanReader, QrReader qrReader, IMapper mapper, ILogger<BarcodeReaderService> logger)
    {
        _eanReader = eanReader;
        _qrReader = qrReader;
        _mapper = mapper;
        _logger = logger;
    }

    public async Task<List<Barcode>> FindBarcodeAsync(byte[] image)
    {
        // The readers run one after the other, not in parallel. EAN-13 results come first in the
        // returned list and QR results follow.
        var ean = await _eanReader.FindAsync(image);
        var qr = await _qrReader.FindAsync(image);
        var result = new List<Barcode>();
        result.AddRange(ean);
        result.AddRange(qr);
        return result;
    }
}
