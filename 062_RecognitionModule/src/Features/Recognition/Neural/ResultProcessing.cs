/*
 * Turns a neural network's per-label scores for one cell into a single prediction. Scores are
 * paired with labels by index, and look-alike labels are added as extra candidates. Candidates are
 * then sorted by score and filtered by a regular expression. That expression comes from the
 * caller, from the field's expected values, or, for replacement-answer fields, from the field its
 * paired number field points to. Confidence is cut to one of two fixed values.
 */
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Models;
using RecognitionModule.Features.Cropping.Models;
using RecognitionModule.Features.Recognition.Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using static RecognitionModule.Core.Models.LabelMap;

namespace RecognitionModule.Features.Recognition.Neural
{
    /// <summary>
    /// Обработка результатов распознавания нейронной сетью.
    /// </summary>
    internal static class ResultProcessing
    {
        /// <summary>
        /// Обработка результатов распознавания нейронной сетью.
        /// </summary>
        /// <param name="results">Результаты распознавания.</param>
        /// <param name="field">Информация по распознаваемому полю.</param>
        /// <param name="config">Конфигурационный файл.</param>
        /// <param name="tasks">Массив данных по распознаваемым символам.</param>
        /// <param name="EV">Регулярное выражение.</param>
        /// <returns>Возвращает результат распознавания нейронной сетью.</returns>
        internal static Prediction NeuralResultProcessing(IEnumerable<float> results, CroppedField field, Config config, List<IntermediateResultField> tasks, string EV = null)
        {
            // An expression passed by the caller takes priority over the field's own expected
            // values.
            var regexExpression = EV ?? field.ExpectedValues;

            // Опеределение значаний атрибутов для корректировки полученного значения.
            var replaceOriginalPlaceGroupName = config.ReplacementSettings?.OriginalGroupName;
            var replaceNumberGroupName = config.ReplacementSettings?.ReplaceNumberGroupName;
            var replaceAnswerGroupName = config.ReplacementSettings?.ReplaceAnswerGroupName;


            // Установка диапазона значений неизвестного символа.
            if (string.IsNullOrEmpty(regexExpression) || regexExpression == "[]")
            {
                // An empty or "[]" pattern is replaced with one that matches every label.
                regexExpression = ".*";
            }

            // Обработка итогового значения для ячейки, значения которой отвечают за группу замен.
            var resultField = config.Fields.First(x => x.Name == field.FieldName);
            // First above throws if the field is missing from config.Fields. Example: an
            // answer-group field with group number 3 finds the number-group field numbered 3 and
            // reads its recognized labels as text. If that text parses as 12, the expected values
            // of the original-group field numbered 12 become the pattern.
            if (resultField.Group != null && config.ReplacementSettings != null && resultField.Group.Name == replaceAnswerGroupName)
            {
                var num = resultField.Group.Number;
                var numberField = config.Fields.First(x => x.Group?.Name == replaceNumberGroupName && x.Group?.Number == num);
                // First throws unless the number field already has a task, so that field must be
                // recognized before the answer field.
                var task = tasks.First(x => x.FieldName == numberField.Name);
                var numberBuilder = new System.Text.StringBuilder();

                foreach (var symbol in task.Symbols)
                {
                    // Convert.ToChar on a string works only for single-character labels.
                    char lab = System.Convert.ToChar(symbol.Prediction.Label);
                    numberBuilder.Append(lab);
                }

                int result;
                // If the text is not an integer, or no original-group field has that number, the
                // pattern chosen earlier is kept.
                if (int.TryParse(numberBuilder.ToString().TrimEnd(), out result))
                {
                    if (config.Fields.Any(x => (x.Group?.Name == replaceOriginalPlaceGroupName) && (x.Group?.Number == result)))
                        regexExpression = config.Fields.Where(x => (x.Group?.Name == replaceOriginalPlaceGroupName) && (x.Group?.Number == result)).Select(x => x.ExpectedValues).First();
                }

            }

            // Определение результата распознавания.
            var results_ = results.Select((x, j) => new Prediction { Label = Labels[j], Confidence = x }).ToList();
            // Labels[j] matches labels by position, so the scores must come in the same order as
            // Labels. Candidates added by Postprocess are sorted and filtered along with the
            // originals, and IgnoreCase lets a lower-case pattern match upper-case labels.
            var FilteredResults2 = Postprocess(results_).OrderByDescending(x => x.Confidence).ToList().Where(s => Regex.IsMatch(s.Label, regexExpression, RegexOptions.IgnoreCase)).ToList();

            // First throws if no label matches the pattern. Look-alikes of the top label are not
            // counted as runners-up.
            var firstPlace = FilteredResults2.First();

            var replaceDictionary = GetReplaceDictionary();
            // Example: with top label "0", the values listed under "0" are skipped, so the
            // runner-up is the best label outside that group.
            var secondPlaces = FilteredResults2.Skip(1).Where(x => !IsLookAlike(replaceDictionary, firstPlace.Label, x.Label)).ToList();

            // Определение вероятоности результата распознавания.
            bool correctionConfidenceResult = !secondPlaces.Any() || firstPlace.Confidence / secondPlaces.First().Confidence > 10;
            // Confidence becomes 0.9 when there is no runner-up or the top candidate is more than
            // ten times as likely as it; otherwise it is 0.5. The raw score is not returned.
            var confidenceResult = correctionConfidenceResult ? 0.9f : 0.5f;

            return new Prediction { Label = firstPlace.Label, Confidence = confidenceResult };
        }

        /// <summary>
        /// Поиск значений кандидатов на замену
        /// </summary>
        /// <param name="predictions">Итоговое предсказанное значение</param>
        private static List<Prediction> Postprocess(List<Prediction> predictions)
        {
            // Keeps each original prediction and adds after it one entry for each look-alike
            // listed under its label. Look-alikes that match \p{IsCyrillic} get the score plus
            // 0.001, so they sort above the original, and the others tie with it. Look-alikes of
            // "0" instead go just below it, by 0.001 or 0.002.
            List<Prediction> results = new List<Prediction>();
            Dictionary<string, List<string>> replaceDictionary = GetReplaceDictionary();
            
            foreach (var probabilitiesPair in predictions)
            {
                results.Add(probabilitiesPair);

                string maxLabel = probabilitiesPair.Label;
                if (replaceDictionary.ContainsKey(maxLabel))
                {
                    foreach (string candidateLabel in replaceDictionary[maxLabel])
                    {
                        Prediction newPrediction = new Prediction();
                        if (Regex.IsMatch(candidateLabel, @"\p{IsCyrillic}"))
                        {
                            newPrediction.Label = candidateLabel;
                            if (maxLabel == "0")
                            {
                                newPrediction.Confidence = probabilitiesPair.Confidence - 0.001f;
                            }
                            else
                            {
                                newPrediction.Confidence = probabilitiesPair.Confidence + 0.001f;

                            }
                        }
                        else
                        {
                            newPrediction.Label = candidateLabel;
                            if (maxLabel == "0")
                            {
                                newPrediction.Confidence = probabilitiesPair.Confidence - 0.002f;
                            }
                            else
                            {
                                newPrediction.Confidence = probabilitiesPair.Confidence;
                            }
                        }

                        results.Add(newPrediction);
                    }
                }

            }

            return results;
        }
        /// <summary>
        /// Two labels count as look-alikes when they are equal or both appear in one dictionary
        /// entry, as its key or a listed value. So "0" matches each value listed under "0", but "0"
        /// and "a" do not match.
        /// </summary>
        private static bool IsLookAlike(Dictionary<string, List<string>> replaceDictionary, string first, string second)
        {
            if (first == second) return true;
            return replaceDictionary.Any(p => (p.Key == first || p.Value.Contains(first)) && (p.Key == second || p.Value.Contains(second)));
        }

        /// <summary>
        /// A new dictionary is built on every call. Each key except "0" lists itself among its own
        /// candidates, so Postprocess adds a same-label entry for it.
        /// </summary>
        private static Dictionary<string, List<string>> GetReplaceDictionary()
        {
            return new Dictionary<string, List<string>>()
            {
                { "0", new List<string> { "o", "о" } },
                { "a", new List<string>{ "a", "а" } },
                { "c", new List<string>{ "c", "с" } },
                { "e", new List<string>{ "e", "е" } },
                { "k", new List<string>{ "k", "к" } },
                { "x", new List<string>{ "x", "х" } },
                { "y", new List<string>{ "y", "у" } }
            };
        }

    }
}
