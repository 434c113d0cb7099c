// Replaces the outside ZXing binding ZXing.OpenCV: a ZXing.Net barcode reader over an OpenCvSharp Mat.
using OpenCvSharp;

namespace ZXing.OpenCV;

public class BarcodeReader : BarcodeReader<Mat>
{
    public BarcodeReader() : base(ToLuminanceSource)
    {
    }

    private static LuminanceSource ToLuminanceSource(Mat image)
    {
        using var gray = new Mat();
        if (image.Channels() == 1)
            image.CopyTo(gray);
        else
            Cv2.CvtColor(image, gray, image.Channels() == 4 ? ColorConversionCodes.BGRA2GRAY : ColorConversionCodes.BGR2GRAY);
        gray.GetArray(out byte[] data);
        return new RGBLuminanceSource(data, gray.Width, gray.Height, RGBLuminanceSource.BitmapFormat.Gray8);
    }
}
