/*
 * Finds barcodes of one ZXing format by decoding four corner crops of an image, each 40% of the
 * width and a quarter of the height. The public FindAsync scans the image upright first and, only
 * if no corner yields a barcode, scans again with each crop rotated 180 degrees. Each found result
 * is mapped with AutoMapper into a Barcode tagged with its corner and a type. Subclasses pick the
 * format and may replace the reader through GetReader.
 */
using AutoMapper;
using BarcodeReader.ImageSharp;
using Microsoft.Extensions.Logging;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using BarcodeFormat = ZXing.BarcodeFormat;

namespace Scan.Domain.BarcodeReaders;
internal abstract class BarcodeReaderBase
{
    private readonly IMapper _mapper;
    protected readonly ILogger<BarcodeReaderBase> Logger;
    protected readonly BarcodeFormat Format;

    protected BarcodeReaderBase(
        IMapper mapper,
        ILogger<BarcodeReaderBase> logger,
        BarcodeFormat format)
    {
        _mapper = mapper;
        Logger = logger;
        Format = format;
    }

    protected virtual BarcodeReader<Rgba32> GetReader()
    {
        return new BarcodeReader<Rgba32>(true, true, new[] { Format });
    }

    /// <summary>
    /// The rotated pass runs only when the upright pass finds nothing in all four corners, so an
    /// upright image takes four decodes and an upside-down one takes eight.
    /// </summary>
    public virtual async Task<List<Barcode>> FindAsync(byte[] image)
    {
        var found = await FindAsync(image, false);
        if (found.Any())
            return found;
        return await FindAsync(image, true);
    }

    private async Task<List<Barcode>> FindAsync(byte[] image, bool rotateTo180)
    {
        // A new reader is made for each pass, and the corners are decoded one after another, each
        // awaited before the next.
        var reader = GetReader();
        var imgAreas = GetFindAreas();
        var barcodes = new List<Barcode>();

        foreach (var imgArea in imgAreas)
        {
            var result = await Decode(reader, image, imgArea, rotateTo180);
            if (result.Result.Status == Status.Found)
            {
                Logger.LogInformation($"Decode result {Format}: {result.Result.Value}, Status: {result.Result.Status}.");
                var b = _mapper.Map<Barcode>(result.Result);
                // Any format other than EAN_13 is tagged as QrCode.
                b.Type = Format == BarcodeFormat.EAN_13 ? BarcodeType.Ean : BarcodeType.QrCode;
                b.Location = imgArea;
                barcodes.Add(b);
            }
        }

        return barcodes;
    }

    private async Task<DecodeResult> Decode(BarcodeReader<Rgba32> reader, byte[] imgSource, BarcodeLocation area, bool rotateTo180)
    {
        // Each corner reloads the image from its own copy of the bytes because Mutate crops and
        // rotates the loaded image in place, so a reused image would already be cut down to the
        // previous corner.
        var bytes = new byte[imgSource.Length];
        imgSource.CopyTo(bytes, 0);
        using var img = await Image.LoadAsync<Rgba32>(new MemoryStream(bytes));

        // crop
        var crop = GetArea(area, img.Height, img.Width);
        img.Mutate(x => x.Crop(crop));

        // rotate if needed
        if (rotateTo180)
        {
            // Rotation is applied after cropping, so the crop box is still measured on the upright
            // image.
            img.Mutate(x => x.Rotate(180));
        }

        var result = await reader.DecodeAsync(img);

        return new DecodeResult { Result = result, BarcodeLocation = area };
    }

    /// <summary>
    /// Each corner box is 40% of the width and a quarter of the height, placed against the matching
    /// edges; for a 1000x800 image TopRightQuad starts at (600, 0) and is 400x200, while
    /// BottomLeftQuad starts at (0, 600).
    /// </summary>
    private Rectangle GetArea(BarcodeLocation area, int imgHeight, int imgWidth)
    {
        switch (area)
        {
            case BarcodeLocation.TopLeftQuad:
                return new Rectangle
                {
                    Location = new Point(0, 0),
                    Width = (int)(imgWidth * 0.4),
                    Height = imgHeight / 4,
                };
            case BarcodeLocation.TopRightQuad:
                return new Rectangle
                {
                    Location = new Point(imgWidth - (int)(imgWidth * 0.4), 0),
                    Width = (int)(imgWidth * 0.4),
                    Height = imgHeight / 4,
                };
            case BarcodeLocation.BottomLeftQuad:
                return new Rectangle
                {
                    Location = new Point(0, imgHeight - (imgHeight / 4)),
                    Width = (int)(imgWidth * 0.4),
                    Height = imgHeight / 4,
                };
            case BarcodeLocation.BottomRightQuad:
                return new Rectangle
                {
                    Location = new Point(imgWidth - (int)(imgWidth * 0.4), imgHeight - (imgHeight / 4)),
                    Width = (int)(imgWidth * 0.4),
                    Height = imgHeight / 4,
                };
            // Any other location value falls back to the whole image.
            default:
                return new Rectangle
                {
                    Location = new Point(0, 0),
                    Width = imgWidth,
                    Height = imgHeight,
                };
        }
    }

    private List<BarcodeLocation> GetFindAreas() =>
        [
            BarcodeLocation.TopLeftQuad,
            BarcodeLocation.TopRightQuad,
            BarcodeLocation.BottomLeftQuad,
            BarcodeLocation.BottomRightQuad
        ];

    private class DecodeResult
    {
        public BarcodeResult<Rgba32> Result { get; set; }
        public BarcodeLocation BarcodeLocation { get; set; }
    }
}
