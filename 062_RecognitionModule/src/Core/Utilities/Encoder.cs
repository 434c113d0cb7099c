/*
 * Extension helpers that turn a Mat into PNG bytes, either plain or as a 1-bit bilevel PNG with a
 * 0–9 compression level (3 by default). They also decode bytes back into a Mat, keeping the stored
 * channels and depth unless another read mode is given.
 */
using OpenCvSharp;

namespace RecognitionModule.Core.Utilities
{
    internal static class Encoder
    {
        internal static byte[] EncodeImage(this Mat Image)
        {
            return Image.ImEncode(".png");
        }

        internal static byte[] EncodeToBinaryImage(this Mat Image, int compressionValue = 3)
        {
            var parameters = new List<ImageEncodingParam>() { new ImageEncodingParam(ImwriteFlags.PngCompression, compressionValue),
                                                                 new ImageEncodingParam(ImwriteFlags.PngBilevel, 1)};

            return Image.ImEncode(".png", parameters.ToArray());
        }

        internal static Mat DecodeByteImage(this byte[] Image, ImreadModes mode = ImreadModes.Unchanged)
        {
            return Cv2.ImDecode(Image, mode);
        }
    }
}
