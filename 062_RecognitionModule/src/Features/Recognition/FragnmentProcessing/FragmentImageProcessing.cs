/*
 * Cuts each preview fragment listed in the configuration out of the image, using its start and end
 * points as corners. It returns the fragments as named, byte-encoded images in configuration
 * order.
 */
using System.Collections.Generic;

using OpenCvSharp;

using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Utilities;
using RecognitionModule.Features.Cropping;
using RecognitionModule.Features.Recognition.Models;

using Fragment = RecognitionModule.Features.Recognition.Models.Fragment;

namespace RecognitionModule.Features.Recognition.FragnmentProcessing
{
    /// <summary>
    /// Обработка фрагментов.
    /// </summary>
    internal static class FragmentImageProcessing
    {
        /// <summary>
        /// Получение изображения фрагмента обрабатываемого изображения.
        /// </summary>
        /// <param name="image">Обрабатываемое изображение.</param>
        /// <param name="cfg">Конфигурационный файл.</param>
        /// <param name="cropper">Вырезатель.</param>
        /// <returns>Возвращает фрагмент обрабатываемого изображения.</returns>
        internal static List<Fragment> GetFragments(Mat image, Config cfg, ImageCropping cropper)
        {
            var Fragments = new List<Fragment>();
            // With no fragments configured, the result is an empty list, not null.
            if (cfg.Fragments != null)
            {
                foreach (var frag in cfg.Fragments)
                {
                    // The configured start and end positions are passed unchanged as the two
                    // corner points.
                    var img = cropper.CroppingField(image, new Point(frag.StartPositionX, frag.StartPositionY), new Point(frag.EndPositionX, frag.EndPositionY));
                    // Only the encoded bytes are stored, so the fragment keeps no reference to the
                    // cropped Mat.
                    var fragment = new Fragment
                    {
                        Image = Encoder.EncodeToBinaryImage(img), Name = frag.Name
                    };
                    Fragments.Add(fragment);
                }
            }
            return Fragments;
        }
    }
}
