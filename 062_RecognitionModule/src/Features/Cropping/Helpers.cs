/*
 * Copies the Rectangle region of Image into a new Mat that shares no memory with Image.
 */
using OpenCvSharp;

namespace RecognitionModule.Features.Cropping
{
    internal static class Helpers
    {
        internal static Mat GetRectedMat(Mat Image, OpenCvSharp.Rect Rectangle)
        {
            using (Mat ret_img = new Mat(Image, Rectangle))
            {
                return ret_img.Clone();
            }
        }
    }
}
