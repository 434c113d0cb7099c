/*
 * Reads EAN-13 barcodes through the base corner search, logs a warning for each decoded value that
 * fails IsValidEan13, and returns only the values that pass.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Scan.Domain.Shared.Models;
using Shared.Domain.Extensions;
using ZXing;

namespace Scan.Domain.BarcodeReaders;
internal class Ean13Reader(
	IMapper mapper,
	ILogger<BarcodeReaderBase> logger)
	: BarcodeReaderBase(mapper, logger, BarcodeFormat.EAN_13)
{
	public async override Task<List<Barcode>> FindAsync(byte[] image)
	{
		var result = await base.FindAsync(image);
		var audit = result.Where(b => !b.Value.IsValidEan13()).ToList();

		if (audit.Count > 0)
		{
			audit.ForEach(e => Logger.LogWarning($"Ean13Reader error: decoded value {e.Value} is not valid Ean13."));
		}

		return result.Except(audit).ToList();
	}
}
