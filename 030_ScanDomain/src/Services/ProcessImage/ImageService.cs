/*
 * Image utilities for scanned pages, built on ImageSharp: resolution and size checks, blank-page
 * detection, rotation, cropping, barcode-driven auto-rotation, conversion to 1-bit TIFF and a
 * byte-wise XOR transform keyed by the scan session. Each method decodes its byte array on its
 * own. Methods that change the image re-encode it in the format given by the MIME type or by a
 * fixed TIFF encoder.
 */
using BarCodesUtils;
using BarcodeReader.ImageSharp;
using Kim.Common.Infrastructure.Enums;
using Microsoft.Extensions.Logging;
using MimeTypes;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Compression.Zlib;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.Formats.Tiff.Constants;
using SixLabors.ImageSharp.Metadata;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Scan.Domain.BarcodeReaders;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Services.ProcessImage;

internal class ImageService : IImageService
{
    private readonly ILogger<ImageService> _logger;
    private readonly IImageOrientationService _orientationService;
    private IEnumerable<BarcodeReaderBase> _bcReaders;

    public ImageService(ILogger<ImageService> logger, IImageOrientationService orientationService)
    {
        _logger = logger;
        _orientationService = orientationService;
        _bcReaders = new List<BarcodeReaderBase>();
    }

    public string GetContentType(string imageFormat)
    {
        // Only the extension of the argument is used, so a file name such as scan.tif resolves
        // through its .tif suffix.
        return MimeTypeMap.GetMimeType(Path.GetExtension(imageFormat));
    }

    public byte[] EncodeDecode(byte[] image, int scanSessionId)
    {
        // Works on a copy, leaving the caller's array unchanged. Each byte is XORed with the low
        // byte of scanSessionId, so applying it twice with the same id restores the input; for
        // example, session 258 gives key 2 and 0x41 becomes 0x43.
        var result = new byte[image.Length];
        image.CopyTo(result, 0);
        for (var i = 0; i < result.Length; i++) result[i] ^= (byte)scanSessionId;
        return result;
    }

    public async Task<BadFormatType> CheckImageFormatAsync(byte[] image)
    {
        BadFormatType type = BadFormatType.Ok;
        using var format = await Image.LoadAsync<Rgba32>(new MemoryStream(image));
        double hrz = 0, vrt = 0;
        // Units other than per inch or per meter leave both values at zero, which then sets
        // BadResolution and, for any non-empty image, BadSize.
        switch (format.Metadata.ResolutionUnits)
        {
            case PixelResolutionUnit.PixelsPerInch:
                hrz = format.Metadata.HorizontalResolution;
                vrt = format.Metadata.VerticalResolution;
                break;
            case PixelResolutionUnit.PixelsPerMeter:
                // Dividing by 39.37 turns pixels per meter into pixels per inch, rounded to a
                // whole number; for example, 11811 per meter gives 300.
                hrz = double.Round(format.Metadata.HorizontalResolution / 39.37f, 0);
                vrt = double.Round(format.Metadata.VerticalResolution / 39.37f, 0);
                break;
        }

        var dpi = Math.Min(vrt, hrz);

        // Any resolution other than exactly 300 on either axis is flagged. The size check below
        // uses the smaller of the two axes as dpi.
        if (Math.Abs(vrt - 300.0) > 0.0 || Math.Abs(hrz - 300.0) > 0.0)
            type |= BadFormatType.BadResolution;

        // These are the expected short and long sides in pixels; at 300 dpi they are about 2481
        // and 3506. Each measured side may differ by up to 10 percent before BadSize is set, and
        // orientation is ignored because short is compared with short and long with long.
        var refHr = (int)(8.27f * dpi);
        var refVr = (int)(11.69f * dpi);
        var minVal = format.Height > format.Width ? format.Width : format.Height;
        var extVal = format.Height > format.Width ? format.Height : format.Width;

        if (Math.Abs(refHr - minVal) > refHr * 0.1f || Math.Abs(refVr - extVal) > refVr * 0.1f)
            type |= BadFormatType.BadSize;

        return type;
    }

    public async Task<bool> IsEmpty(byte[] image)
    {
        using var format = await Image.LoadAsync<Rgba32>(new MemoryStream(image));
        var fs = format.Width * format.Height;
        var wsc = 0;
        var bsc = 0;
        // Pixels whose channels are all at least 250 count as white, and those whose channels are
        // all at most 5 count as black. The page is empty when either share exceeds 99 percent:
        // 990,001 white pixels out of 1,000,000 pass, but 990,000 do not.
        for (var i = 0; i < format.Width; i++)
            for (var j = 0; j < format.Height; j++)
            {
                var cl = format[i, j];
                if (cl.R >= 250 && cl.G >= 250 && cl.B >= 250)
                {
                    wsc++;
                    continue;
                }

                if (cl.R <= 5 && cl.G <= 5 && cl.B <= 5) bsc++;
            }

        // The wsc > 0 and bsc > 0 tests short-circuit before the division, so a zero-size image
        // returns false.
        return wsc > 0 && (decimal)wsc / fs > 0.990m || bsc > 0 && (decimal)bsc / fs > 0.990m;
    }

    public async Task<byte[]> RotateAsync(byte[] image, int angle, string mimeType)
    {
        var manager = Configuration.Default.ImageFormatsManager;
        var format = manager.FindFormatByMimeType(mimeType);
        using var ms = new MemoryStream(image);
        using var msOut = new MemoryStream();
        using var origin = await Image.LoadAsync(ms);
        origin.Mutate(x => x.Rotate(angle));
        await origin.SaveAsync(msOut, format);
        return msOut.ToArray();
    }

    public async Task<byte[]> CropImageAsync(byte[] image, string mimeType, int x, int y, int width, int height)
    {
        var manager = Configuration.Default.ImageFormatsManager;
        var format = manager.FindFormatByMimeType(mimeType);
        using var msOut = new MemoryStream();
        var origin = await Image.LoadAsync<Rgba32>(new MemoryStream(image));
        var destinationRect = new Rectangle(x, y, width, height);
        origin.Mutate(b => b.Crop(destinationRect));
        await origin.SaveAsync(msOut, format);
        return msOut.ToArray();
    }

    public async Task<byte[]> AutoRotateImageAsync(byte[] image, string mimeType, List<Barcode> barcodes,
        BlankBarcodeType blankType,
        FormStationCodes blankSubType)
    {
        var manager = Configuration.Default.ImageFormatsManager;
        var format = manager.FindFormatByMimeType(mimeType);
        using var msOut = new MemoryStream();
        using var origin = await Image.LoadAsync<Rgba32>(new MemoryStream(image));
        var angle = _orientationService.CalcAngle(new System.Drawing.Size(origin.Width, origin.Height), barcodes, blankType, blankSubType);
        // When no rotation is needed, the original bytes are returned as they are and no re-encode
        // takes place.
        if (angle == 0)
            return image;

        _logger.LogInformation($"rotate image {angle} degrees.");
        origin.Mutate(x => x.Rotate(angle));
        await origin.SaveAsync(msOut, format);
        return msOut.ToArray();
    }

    public async Task<byte[]> ConvertToTiffAsync(byte[] image)
    {
        using var msOut = new MemoryStream();
        using var origin = await Image.LoadAsync<Rgba32>(new MemoryStream(image));
        // Metadata is set to 300 pixels per inch, the resolution CheckImageFormatAsync expects.
        // The encoder writes 1-bit pixels with CCITT Group 4 compression.
        origin.Metadata.ResolutionUnits = PixelResolutionUnit.PixelsPerInch;
        origin.Metadata.HorizontalResolution = 300.0;
        origin.Metadata.VerticalResolution = 300.0;
        await origin.SaveAsync(msOut,
            new TiffEncoder
            {
                BitsPerPixel = TiffBitsPerPixel.Bit1,
                Compression = TiffCompression.CcittGroup4Fax,
                CompressionLevel = DeflateCompressionLevel.DefaultCompression
            });
        return msOut.ToArray();
    }
}
