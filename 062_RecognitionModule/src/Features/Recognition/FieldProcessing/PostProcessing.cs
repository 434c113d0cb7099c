/*
 * Re-reads the document series and number fields, allowing only digits, through the cell
 * recognizer given to the constructor. This happens only when both cropped fields and both tasks
 * exist and the tasks hold exactly 4 series symbols and 6 number symbols; otherwise the tasks come
 * back as they were.
 */
using System.Collections.Generic;
using System.Linq;

using RecognitionModule.Core.Configuration;
using RecognitionModule.Features.Cropping.Models;
using RecognitionModule.Features.Recognition.CellProcessing;
using RecognitionModule.Features.Recognition.Models;

namespace RecognitionModule.Features.Recognition.FieldProcessing
{
    /// <summary>
    /// Пост-обработка данных.
    /// </summary>
    internal class PostProcessing
    {
        private readonly CellProcessing.Recognition cellRecognition;

        public PostProcessing(CellProcessing.Recognition _cellrecognition)
        {
            cellRecognition = _cellrecognition;
        }

        /// <summary>
        /// Пост-обработка данных распознавания серии и номера документа.
        /// </summary>
        /// <param name="croppedFields">Вырезанные поля.</param>
        /// <param name="tasks">Задачи на распознавание.</param>
        /// <param name="cfg">Конфигурационный файл.</param>
        /// <returns>Возвращает данные распознавания серии и номера документа.</returns>
        internal (IntermediateResultField DocumentNumberTask, IntermediateResultField DocumentSeriesTask) DocumentSeriesAndNumberPostProcess(List<CroppedField> croppedFields, List<IntermediateResultField> tasks, Config cfg)
        {
            var DocumentSeries = croppedFields.FirstOrDefault(x => x.FieldName == "DocumentSeries");
            var DocumentNumber = croppedFields.FirstOrDefault(x => x.FieldName == "DocumentNumber");

            // Either task can be null in the returned tuple when no task has that field name.
            var DocumentNumberTask = tasks.Where(t => t.FieldName == "DocumentNumber").FirstOrDefault();
            var DocumentSeriesTask = tasks.Where(t => t.FieldName == "DocumentSeries").FirstOrDefault();

            // The symbol counts must match the expected lengths before digit-only results are
            // forced. For example, a number read as 5 symbols skips the rerun.
            if (DocumentSeries != null && DocumentNumber != null
                && DocumentNumberTask != null && DocumentSeriesTask != null
                && DocumentNumberTask.Symbols.Count == 6 && DocumentSeriesTask.Symbols.Count == 4)
            {
                // The tasks are changed in place, so the caller's list also sees the new symbols,
                // not just the tuple.
                DocumentNumberTask.Symbols = cellRecognition.GetTaskSymbols(DocumentNumber, tasks, cfg, "[0-9]");
                DocumentSeriesTask.Symbols = cellRecognition.GetTaskSymbols(DocumentSeries, tasks, cfg, "[0-9]");
            }

            return (DocumentNumberTask, DocumentSeriesTask);
        }
    }
}
