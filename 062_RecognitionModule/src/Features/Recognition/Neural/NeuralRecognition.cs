using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace RecognitionModule.Features.Recognition.Neural
{
    internal class NeuralRecognition
    {
        Contour _contour = new Contour();
        /// <summary>
        /// Returns softmax probabilities over the model's first output. The model's first input and
        /// first output are used, whatever their names.
        /// </summary>
        internal IEnumerable<float> Predict(Mat img, InferenceSession session)
        {
            using var croppedImg = _contour.CropCountour(img);
            using var processedImg = Utilities.Preprocess(croppedImg);
            string inputName = session.InputMetadata.Keys.First();
            string outputName = session.OutputMetadata.Keys.First();
            var tensor = ConvertToTensor(processedImg);
            var inputValue = new List<NamedOnnxValue>()
                {
                    NamedOnnxValue.CreateFromTensor(inputName, tensor)
                };

            using var output = session.Run(inputValue);
            var rawData = output.First().AsTensor<float>().ToArray();
            return Utilities.ApplySoftmax(rawData);
        }

        private unsafe DenseTensor<float> ConvertToTensor(Mat processedImage)
        {
            // Создаём тензор формы [1, 1, 64, 64]
            var tensor = new DenseTensor<float>(new[] { 1, 1, 64, 64 });

            // Проверяем, является ли processedImage матрицей типа CV_32FC1
            if (processedImage.Type() != MatType.CV_32FC1)
                throw new ArgumentException("Input Mat must be CV_32FC1 (float)");

            // Создаём Span из указателя на данные матрицы,
            // так как в processedImage уже всё сделано, в стандартном варианте преобразуем т.о.
            // 1. Color space -> CV_32F // 2. resize -> 64 64 // 3. Convert -> NCHW [0,1] и вычитаем среднее и делим на std
            // в этот раз из processedImage берём напрямую данные матрицы, указываем их количество (4096),
            // что получается: (64*64=4096):
            var span = new Span<float>(processedImage.Data.ToPointer(), 64 * 64);
            span.CopyTo(tensor.Buffer.Span);

            return tensor;
        }
    }
}
