using OpenCvSharp;

using System;
using System.Linq;

namespace RecognitionModule.Features.Recognition.Neural
{
    /// <summary>
    /// Вспомогательные функции.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Функция, приводящая изображение к модели.
        /// </summary>
        /// <param name="img">Изображение для обработки.</param>
        /// <returns>Возвращает приведённое изображение.</returns>
        internal static Mat Preprocess(Mat img)
        {
            // Padding to a square before resizing keeps the symbol's aspect ratio instead of
            // stretching it to 64x64.
            using var paddedImage = PadImage(img);
            // Изменение размера изображения на 64x64 пикселей.
            using var resizedImage = new Mat();
            Cv2.Resize(paddedImage, resizedImage, new Size(64, 64), interpolation: InterpolationFlags.Linear);

            // Добавление размерности, чтобы получить [1, 64, 64].
            using var reshapedImage = resizedImage.Reshape(1, new[] { 1, resizedImage.Rows, resizedImage.Cols });

            // Конвертация значений пикселей в float32 и нормализация в диапазон [-1, 1].
            var floatImage = new Mat();
            try
            {
                reshapedImage.ConvertTo(floatImage, MatType.CV_32F);
                floatImage /= 255.0; // Нормализация в диапазон [0, 1].
                floatImage -= new Scalar(0.5);    // Сдвиг в диапазон [-0.5, 0.5].
                // Together these map 0 to -1 and 255 to 1. For example, 128 becomes (128/255 -
                // 0.5)/0.5 ≈ 0.004.
                floatImage /= 0.5;
                // A clone is returned because floatImage is disposed in the finally block.
                return floatImage.Clone();
            }
            finally
            {
                floatImage.Dispose();
            }
        }

        /// <summary>
        /// Применение функции Softmax для массива.
        /// </summary>
        /// <param name="input">Массив входных данных.</param>
        /// <returns>Возвращает результат применения Softmax для выбранного массива.</returns>
        internal static float[] ApplySoftmax(float[] input)
        {
            // Max throws on an empty array.
            var max = input.Max(); // Нахождение максимального значения для стабилизации
            var sumExp = 0.0f;
            var result = new float[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                // Subtracting the maximum keeps every exponent at or below zero, so Exp stays
                // within 0 to 1 and cannot overflow. The result is the same softmax.
                result[i] = (float)Math.Exp(input[i] - max); // Вычитание max для предотвращения переполнения
                sumExp += result[i]; // Суммирование экспонент
            }

            // Нормализация каждого значения путем деления на сумму
            for (int i = 0; i < result.Length; i++)
            {
                result[i] /= sumExp;
            }

            return result;
        }

        /// <summary>
        /// Дополнение изображения фона до квадрата.
        /// </summary>
        /// <param name="image">Исходное изображение.</param>
        /// <returns>Возвращает дополненное изображение.</returns>
        internal static Mat PadImage(Mat image)
        {
            int originalHeight = image.Rows;
            int originalWidth = image.Cols;

            // Определение размера квадрата (сторона равна максимальному размеру)
            int squareSide = Math.Max(originalHeight, originalWidth);

            // Вычисление отступов для каждой стороны
            int verticalPadding = Math.Max(squareSide - originalHeight, 0);
            int horizontalPadding = Math.Max(squareSide - originalWidth, 0);

            int pad_ymin = verticalPadding / 2;
            // Odd padding puts the extra pixel on the bottom or right. For example, 30x20 gets 10
            // columns of padding, split 5 on the left and 5 on the right; 30x21 gets 9, split 4 on
            // the left and 5 on the right.
            int pad_ymax = verticalPadding - pad_ymin;
            int pad_xmin = horizontalPadding / 2;
            int pad_xmax = horizontalPadding - pad_xmin;

            // Создание окантовки с белым цветом
            Scalar padColor = new Scalar(255, 255, 255);
            using var paddedImage = new Mat();
            // White border, so the padding looks like the blank background around a symbol.
            Cv2.CopyMakeBorder(image, paddedImage, pad_ymin, pad_ymax, pad_xmin, pad_xmax, BorderTypes.Constant, padColor);

            // A clone is returned because paddedImage is disposed by using when the method exits.
            return paddedImage.Clone();
        }
    }

}
