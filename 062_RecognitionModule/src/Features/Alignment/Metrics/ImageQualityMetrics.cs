/*
 * Scores from 0 to 1 what share of pixels are not brighter in the aligned image than in the
 * template, that is, how much of the template's ink the aligned image covers.
 */
using OpenCvSharp;
using RecognitionModule.Features.Alignment.Helpers;

namespace RecognitionModule.Features.Alignment.Metrics
{
    internal class ImageQualityMetrics
    {
        internal double Calculate(Mat aligned, Mat template)
        {
            using Mat inverseImage1 = new();
            using Mat inverseImage2 = new();

            Cv2.BitwiseNot(aligned, inverseImage1);
            Cv2.BitwiseNot(template, inverseImage2);


            using Mat difference = new();
            // Inverting both images and then subtracting saturates at zero, leaving aligned minus
            // template where that is positive. For example, 50 such pixels out of 1000 give a
            // score of 0.95.
            Cv2.Subtract(inverseImage2, inverseImage1, difference);

            var nonZeroPixels = Cv2.CountNonZero(difference);
            var totalPixels = difference.Rows * difference.Cols;

            return 1.0 - (double)nonZeroPixels / totalPixels;
        }
    }
}
