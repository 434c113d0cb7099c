// Replaces the outside library BarcodeReader.ImageSharp: a ZXing.Net barcode reader over SixLabors.ImageSharp images.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZXing;

namespace BarcodeReader.ImageSharp;

public enum Status
{
    Found, NotFound
}

public class BarcodeResult<TPixel> where TPixel : unmanaged, IPixel<TPixel>
{
    public Status Status { get; set; }
    public string Value { get; set; }
}

public class BarcodeReader<TPixel> where TPixel : unmanaged, IPixel<TPixel>
{
    private readonly ZXing.BarcodeReader<Image<TPixel>> _reader;

    public BarcodeReader(bool tryHarder, IList<BarcodeFormat> formats) : this(tryHarder, false, formats)
    {
    }

    public BarcodeReader(bool tryHarder, bool autoRotate, IList<BarcodeFormat> formats)
    {
        _reader = new ZXing.BarcodeReader<Image<TPixel>>(ToLuminanceSource) { AutoRotate = autoRotate };
        _reader.Options.TryHarder = tryHarder;
        _reader.Options.PossibleFormats = formats;
    }

    public Task<BarcodeResult<TPixel>> DecodeAsync(Image<TPixel> image) => Task.Run(() =>
    {
        var result = _reader.Decode(image);
        return result == null
            ? new BarcodeResult<TPixel> { Status = Status.NotFound }
            : new BarcodeResult<TPixel> { Status = Status.Found, Value = result.Text };
    });

    private static LuminanceSource ToLuminanceSource(Image<TPixel> image)
    {
        using var gray = image.CloneAs<L8>();
        var data = new byte[gray.Width * gray.Height];
        gray.CopyPixelDataTo(data);
        return new RGBLuminanceSource(data, gray.Width, gray.Height, RGBLuminanceSource.BitmapFormat.Gray8);
    }
}
