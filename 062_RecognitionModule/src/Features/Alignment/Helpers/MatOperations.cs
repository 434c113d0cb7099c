/*
 * Console debugging aids for matrices: a full element dump, summary statistics, and a dump of the
 * top-left corner.
 */
using OpenCvSharp;

namespace RecognitionModule.Features.Alignment.Helpers
{
    internal static class MatOperations
    {
        internal static void PrintMat(Mat mat, string name = "Matrix")
        {
            Console.WriteLine($"\n{name} [{mat.Rows}x{mat.Cols}]:");
            for (int row = 0; row < mat.Rows; row++)
            {
                for (int col = 0; col < mat.Cols; col++)
                {
                    // Only CV_32FC1 and CV_64FC1 elements are printed, with six decimals and
                    // tab-separated; for any other type each row comes out as an empty line.
                    if (mat.Type() == MatType.CV_32FC1)
                        Console.Write($"{mat.At<float>(row, col):F6}\t");
                    else if (mat.Type() == MatType.CV_64FC1)
                        Console.Write($"{mat.At<double>(row, col):F6}\t");
                }
                Console.WriteLine();
            }
        }

        internal static void PrintMatStats(Mat mat, string name = "Matrix")
        {
            // Статистика матрицы
            Cv2.MinMaxLoc(mat, out double minVal, out double maxVal, out Point minLoc, out Point maxLoc);
            // MinMaxLoc requires a single-channel matrix; Mean is computed per channel, and only
            // the first channel is printed.
            Scalar mean = Cv2.Mean(mat);

            Console.WriteLine($"\n{name} статистика:");
            Console.WriteLine($"Размер: {mat.Rows}x{mat.Cols}");
            Console.WriteLine($"Тип: {mat.Type()}");
            Console.WriteLine($"Мин: {minVal:F6} в {minLoc}");
            Console.WriteLine($"Макс: {maxVal:F6} в {maxLoc}");
            Console.WriteLine($"Среднее: {mean.Val0:F6}");
        }

        internal static void PrintMatRegion(Mat mat, string name = "Matrix", int maxRows = 5, int maxCols = 5)
        {
            Console.WriteLine($"\n{name} (первые {maxRows}x{maxCols} элементов):");
            // The bounds clamp to the matrix size, so a 3×3 homography with the defaults prints
            // all nine elements while the header still says 5x5.
            for (int row = 0; row < Math.Min(mat.Rows, maxRows); row++)
            {
                for (int col = 0; col < Math.Min(mat.Cols, maxCols); col++)
                {
                    if (mat.Type() == MatType.CV_32FC1)
                        Console.Write($"{mat.At<float>(row, col):F6}\t");
                    else if (mat.Type() == MatType.CV_64FC1)
                        Console.Write($"{mat.At<double>(row, col):F6}\t");
                }
                Console.WriteLine();
            }
        }
    }
}
