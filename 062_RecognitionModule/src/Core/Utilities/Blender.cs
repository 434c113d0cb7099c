using OpenCvSharp;

namespace RecognitionModule.Core.Utilities
{
    internal class Blender
    {
        /// <summary>
        /// The argument order is swapped inside: a is the overlay and b is the base. a is changed
        /// in place, with its non-zero pixels set to (0, 0, 200), which is red in BGR. Both Mats
        /// must have the same size and type for AddWeighted to work.
        /// </summary>
        internal static Mat BlendImages(Mat a, Mat b)
        {
            Mat Image1 = b;
            Mat Image2 = a;

            // Маска для ненулевых пикселей в template (все пиксели с интенсивностью > 1)
            Mat mask = Image2.Threshold(1, 255, ThresholdTypes.Binary);

            // Заливка пикселей маски цветом (0, 0, 200)
            Image2.SetTo(new Scalar(0, 0, 200), mask);

            // Настройка альфа для наложения
            double alpha = 0.1d * 3;

            // Наложение image на template с использованием альфа
            Mat blendedImage = new Mat();
            // With an alpha of 0.3 the result is 70% b plus 30% of the recoloured a.
            Cv2.AddWeighted(Image1, 1 - alpha, Image2, alpha, 0, blendedImage);

            return blendedImage;
        }

        internal static Mat BlendImages(byte[] img, Mat template)
        {
            // The decoded bytes become the overlay and template becomes the base.
            return BlendImages(Cv2.ImDecode(img, ImreadModes.Unchanged), template);
        }
    }
}
