using System.Drawing;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Features.Utilities.Coordinates.Models;

namespace RecognitionModule.Features.Utilities.Coordinates;

internal static class Coordinates
{
    /// <summary>
    /// Метод для получения ограничивающих прямоугольников полей
    /// </summary>
    /// <param name="cfg">Конфигурация бланка</param>
    /// <returns>результат получения ограничивающих прямоугольников полей</returns>
    internal static List<RecognitionArea> GetFieldCoordinates(Config cfg)
    {
        var fields = new List<RecognitionArea>();

        // Если список полей пуст - возвращаем результат.
        if (cfg.Fields.Count == 0)
            return fields;

        foreach (var field in cfg.Fields)
        {
            // Высчитываем ширину поля
            var width = (field.EndPositionX - field.StartPositionX) * field.CellsCount +
                        field.CellsGap * (field.CellsCount - 1);
            // Высчитываем высоту поля
            var height = field.EndPositionY;
            // Создаём прямоугольник
            var rectangle = new Rectangle(field.StartPositionX, field.StartPositionY, width,
                height - field.StartPositionY);
            // Создаём объект RecognitionArea для поля
            var recArea = new RecognitionArea
            {
                FieldName = field.Name,
                Rectangle = rectangle
            };
            // Добавляем объект в список полей
            fields.Add(recArea);
        }

        return fields;
    }
}
