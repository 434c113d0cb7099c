/*
 * Draws per-cell rectangles for every field of a form configuration onto an image, and whites out
 * the region spanned by very large quadrilaterals. The name-based DrawRect looks up a JSON file
 * under settings/configuration beside the running assembly, deserializes it with Newtonsoft.Json
 * and hands the Config to the other overload. That overload maps field coordinates from the
 * configuration's width and height onto the decoded image and returns PNG bytes.
 */
using Newtonsoft.Json;
using OpenCvSharp;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Enums;
using RecognitionModule.Features.Alignment.Helpers;
using System.Reflection;

namespace RecognitionModule.Core.Utilities
{
    public static class Drawer
    {
        /// <summary>
        /// метод для отрисовки рамок для границ зон, где говорится. что текст ставится в кружки.
        /// </summary>
        /// <param name="image">image</param>
        /// <param name="configName">имя конфига</param>
        /// <param name="indent">отступ для рамки от зоны(для шаблонов, бинаризированных)</param>
        /// <returns>возвращает массив байтов с нарисованной рамкой зоны</returns>
        public static byte[] DrawRect(byte[] image, string configName, int indent, Scalar color, int border = -1)
        {
            Config? config = new();
            // Subfolders are searched too, and the first file whose bare name equals configName
            // exactly, with case counting, is taken.
            var path = Directory.EnumerateFiles(Path.Combine(Path.GetDirectoryName((Assembly.GetExecutingAssembly().Location)), "settings", "configuration"), "*.json", SearchOption.AllDirectories).Where(x => Path.GetFileNameWithoutExtension(x) == configName).FirstOrDefault();
            // With no matching file the caller gets null instead of image bytes.
            if (path == null)
                return null;
            var file = new FileInfo(path);
            if(file.Exists)
            {

                using (FileStream fs = file.OpenRead())
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        using (JsonReader reader = new JsonTextReader(sr))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            config = serializer.Deserialize<Config>(reader);
                            return DrawRect(image, config, indent, color, border);
                        }
                    }
                }
            }

            return null;
        }

        public static byte[] DrawRect(byte[] image, Config config, int indent, Scalar color, int border = -1)
        {
            using (var Image = Cv2.ImDecode(image, ImreadModes.Color))
            {
                int indentMove;

                foreach (var field in config.Fields)
                {
                    // indentMove grows each box outward on every side: the caller's indent for
                    // cell fields, 6 px inward for checkboxes and signatures, and exact bounds
                    // otherwise.
                    switch (field.Type)
                    {
                        case FieldTypesEnum.WithoutCells:
                            indentMove = 0;
                            break;
                        case FieldTypesEnum.Checkbox:
                        case FieldTypesEnum.Signature:
                            indentMove = -6;
                            break;
                        case FieldTypesEnum.WithCells:
                            indentMove = indent;
                            break;
                        default:
                            indentMove = 0;
                            break;
                    }

                    // Вычисляем координаты и размер квадрата на основе процентных значений
                    var xOffsetPercent = (double)field.StartPositionX / config.Width;
                    // Positions are fractions of the config's Width and Height, rescaled to the
                    // image: StartPositionX 1240 of Width 2480 is 0.5, which is 827 px on a 1654
                    // px-wide image.
                    var yOffsetPercent = (double)field.StartPositionY / config.Height;
                    var widthPercent = ((double)field.EndPositionX - field.StartPositionX) / config.Width;
                    var heightPercent = ((double)field.EndPositionY - field.StartPositionY) / config.Height;
                    var cellsGap = (double)field.CellsGap / config.Width;

                    var xOffset = xOffsetPercent * Image.Width;
                    var yOffset = yOffsetPercent * Image.Height;
                    var width = widthPercent * Image.Width;
                    var height = heightPercent * Image.Height;
                    var cellsGapPx = cellsGap * Image.Width;

                    // Start to End X spans one cell, and each further cell moves right by the cell
                    // width plus the gap. For example, 30 px cells with a 5 px gap start at 0, 35
                    // and 70 px past xOffset.
                    var step = width + cellsGapPx;

                    // A CellsCount of zero draws nothing for the field.
                    for (int i = 0; i < field.CellsCount; i++)
                    {
                        // Пересчитываем координаты с учетом отступа
                        var xNew = xOffset + (i * step) - indentMove;
                        var yNew = yOffset - indentMove;
                        var wNew = xNew + width + 2 * indentMove;
                        // wNew and hNew are right and bottom edges, so an indent of 4 turns a 30
                        // px cell into 38 px, while -6 shrinks it to 18 px.
                        var hNew = yNew + height + 2 * indentMove;

                        // Создаем прямоугольник
                        var rect = new Rect(
                            (int)Math.Round(xNew),
                            (int)Math.Round(yNew),
                            (int)Math.Round(wNew - xNew),
                            (int)Math.Round(hNew - yNew));
                        // Рисуем прямоугольник
                        Image.Rectangle(rect, color, border);
                    }
                }
                return Image.EncodeImage();
            }
        }

        public static Mat FillLargePoly(Mat Image)
        {
            Mat inputBinarize = new Mat();
            // inputBinarize refers to Image itself, so the white fill lands in the caller's Mat,
            // which is also the one returned.
            inputBinarize = Image;
            var HW = new AlignmentFunctions();
            //поиск крупных закрытых полигонов(печать и скрепка)
            var boundaries = HW.GetRect(inputBinarize);
            if (boundaries != null && boundaries.Count > 0)
            {
                // Определение прямоугольника (bounding box), содержащего все точки
                var boundingBox = Cv2.BoundingRect(boundaries);
                // One box spans the corners of all large quadrilaterals found, so several of them
                // merge into a single white region.
                Cv2.Rectangle(inputBinarize, boundingBox, Scalar.White, -1);
            }

            return inputBinarize;
        }
    }
}
