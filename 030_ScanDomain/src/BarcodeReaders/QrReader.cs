/*
 * Reads QR codes through the base corner search, overriding GetReader so the reader is built with
 * one boolean flag rather than two.
 */
using AutoMapper;
using BarcodeReader.ImageSharp;
using Microsoft.Extensions.Logging;
using SixLabors.ImageSharp.PixelFormats;
using BarcodeFormat = ZXing.BarcodeFormat;

namespace Scan.Domain.BarcodeReaders;
internal class QrReader(
	IMapper mapper,
	ILogger<BarcodeReaderBase> logger)
	: BarcodeReaderBase(mapper, logger, BarcodeFormat.QR_CODE)
{
	protected override BarcodeReader<Rgba32> GetReader() =>
		new(true, new[] { Format });
}
