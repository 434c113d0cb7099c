/*
 * Checks a form configuration and reports every problem at once. Validate runs all of its rules
 * without stopping early. It covers presence and range checks on Width, Height and each field, and
 * type-specific limits for checkbox and signature fields. When ReplacementSettings is set, it also
 * checks that the three group names agree with the fields' Group data. Each failed rule appends
 * one line to a StringBuilder, and the result is a failure only if something was appended, with
 * all the lines joined as Error.
 */
using System.Linq;
using System.Text;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Enums;
using RecognitionModule.Features.Validation.Models;

namespace RecognitionModule.Features.Validation;

internal static class ConfigValidation
{
    internal static ValidationResult Validate(Config config)
    {
        // Starts as a success with an empty Error; it changes at the end only if at least one
        // message was collected.
        var result = new ValidationResult { Success = true, Error = string.Empty };
        var sb = new StringBuilder();

        #region Базовые проверки
        // Names are compared exactly, and duplicates produce a single message no matter how many
        // names repeat.
        if (config.Fields
            .GroupBy(f => f.Name)
            .Any(g => g.Count() > 1)) sb.AppendLine("Значения параметра Fields/Name должны быть уникальными");

        // A zero Width or Height triggers this line and also the positive-value check below, so
        // the error text holds both messages.
        if (config.Width == 0 || config.Height == 0) sb.AppendLine($"Отсутствуют параметры Width или Height");

        if (config.Fields.Count == 0) sb.AppendLine($"Отсутствуют объекты в Fields");

        foreach (var fld in config.Fields)
        {
            // Zero counts as missing for CellsCount and for each coordinate, so a field whose
            // StartPositionX is 0 gets this message.
            if (string.IsNullOrEmpty(fld.Name) || fld.CellsCount == 0 || fld.StartPositionX == 0 ||
                fld.StartPositionY == 0 || fld.EndPositionX == 0 || fld.EndPositionY == 0)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' отсутствуют обязательные параметры (Name, CellsCount, StartPositionX, StartPositionY, EndPositionX, EndPositionY, Type)");
            // Group is optional, but once it is present it needs a name and a non-zero Number.
            if (fld.Group != null && (string.IsNullOrEmpty(fld.Group.Name) || fld.Group.Number == 0))
                sb.AppendLine($"В объекте Fields с именем '{fld.Name}' в Group отсутствуют обязательные параметры (Name, Number)");
        }

        // ReplacementSettings is optional; when it is present, all three group names must be
        // non-empty.
        if (config.ReplacementSettings != null &&
            (string.IsNullOrEmpty(config.ReplacementSettings.OriginalGroupName) ||
             string.IsNullOrEmpty(config.ReplacementSettings.ReplaceAnswerGroupName) ||
             string.IsNullOrEmpty(config.ReplacementSettings.ReplaceNumberGroupName)))
            sb.AppendLine(
                "В ReplacementSettings отсутствуют обязательные параметры (OriginalGroupName, ReplaceAnswerGroupName, ReplaceNumberGroupName)");

        if (config.Width <= 0 || config.Height <= 0)
            sb.AppendLine("Значения параметров Width, Height должны быть положительными целыми числами");

        // This second pass over the same fields applies the range, bounds and type rules, and a
        // single field can collect several messages.
        foreach (var fld in config.Fields)
        {
            if (fld.CellsCount <= 0 || fld.StartPositionX < 0 || fld.StartPositionY < 0 || fld.EndPositionX < 0 ||
                fld.EndPositionY < 0)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' значения параметров CellsCount, StartPositionX, StartPositionY, EndPositionX, EndPositionY должны быть неотрицательными целыми числами");
            if (fld.Group != null && fld.Group.Number <= 0)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' значение параметра Group/Number должно быть положительным целым числом");

            // The bounds are inclusive: a coordinate equal to Height or Width passes.
            if (fld.StartPositionY > config.Height || fld.EndPositionY > config.Height)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' значения StartPositionY и EndPositionY не должны превышать Height");

            if (fld.StartPositionX > config.Width || fld.EndPositionX > config.Width)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' значения StartPositionX и EndPositionX не должны превышать Width");

            // Each cell must have a positive height and width; for example, StartPositionX 100
            // with EndPositionX 100 fails.
            if (fld.StartPositionY >= fld.EndPositionY)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' значение StartPositionY должно быть меньше EndPositionY");

            if (fld.StartPositionX >= fld.EndPositionX)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' значение StartPositionX должно быть меньше EndPositionX");

            if (fld.CellsCount <= 0)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' значение CellsCount должно быть больше 0");

            // The span is one cell width plus gap, times the cell count, less the gap after the
            // last cell. For example, with StartPositionX 100, EndPositionX 130, CellsGap 5 and
            // CellsCount 4, the total is 100 + 35 * 4 - 5 = 235. This matches the rectangle built
            // in Coordinates.
            var totalWidth = fld.StartPositionX + (fld.EndPositionX - fld.StartPositionX + fld.CellsGap) * fld.CellsCount - fld.CellsGap;
            // totalWidth is the right edge of the last cell, so it is compared with Width just
            // like the per-coordinate bounds above, and equality passes.
            if (totalWidth > config.Width)
                sb.AppendLine(
                    $"В объекте Fields с именем '{fld.Name}' значение StartPositionX + (EndPositionX - StartPositionX + CellsGap) * CellsCount не должно превышать Width");

            // Checkbox and signature fields must each be a single cell with no gap and no
            // ExpectedValues; the same three rules follow for Signature.
            if (fld.Type == FieldTypesEnum.Checkbox)
            {
                if (fld.CellsCount != 1)
                    sb.AppendLine(
                        $"В объекте Fields с именем '{fld.Name}' и типом CheckBox, CellsCount должен быть равен 1");
                if (fld.CellsGap != 0)
                    sb.AppendLine(
                        $"В объекте Fields с именем '{fld.Name}' и типом CheckBox, CellsGap должен быть равен 0");
                if (!string.IsNullOrEmpty(fld.ExpectedValues))
                    sb.AppendLine(
                        $"В объекте Fields с именем '{fld.Name}' и типом CheckBox, не должно быть параметра ExpectedValues");
            }

            if (fld.Type == FieldTypesEnum.Signature)
            {
                if (fld.CellsCount != 1)
                    sb.AppendLine(
                        $"В объекте Fields с именем '{fld.Name}' и типом Signature, CellsCount должен быть равен 1.");
                if (fld.CellsGap != 0)
                    sb.AppendLine(
                        $"В объекте Fields с именем '{fld.Name}' и типом Signature, CellsGap должен быть равен 0.");
                if (!string.IsNullOrEmpty(fld.ExpectedValues))
                    sb.AppendLine(
                        $"В объекте Fields с именем '{fld.Name}' и типом Signature, не должно быть параметра ExpectedValues.");
            }
        }
        #endregion

        #region Другие проверки ReplacementSettings
        if (config.ReplacementSettings != null)
        {
            // Collects the group names that actually occur on fields; each of the three
            // replacement names must be one of them.
            var groupNames = new HashSet<string>(config.Fields.Where(f => f.Group != null).Select(f => f.Group!.Name!));
            if (!groupNames.Contains(config.ReplacementSettings.OriginalGroupName) ||
                !groupNames.Contains(config.ReplacementSettings.ReplaceAnswerGroupName) ||
                !groupNames.Contains(config.ReplacementSettings.ReplaceNumberGroupName))
                sb.AppendLine(
                    "Значения параметров ReplacementSettings/OriginalGroupName, ReplacementSettings/ReplaceAnswerGroupName, ReplacementSettings/ReplaceNumberGroupName должны соответствовать хотя бы одному значению Fields/Group/GroupName");

            // Distinct is applied to the three names, so a count below 3 means at least two
            // settings name the same group. For example, identical OriginalGroupName and
            // ReplaceAnswerGroupName give a count of 2.
            if (new[]
                {
                    config.ReplacementSettings.OriginalGroupName, config.ReplacementSettings.ReplaceAnswerGroupName,
                    config.ReplacementSettings.ReplaceNumberGroupName
                }
                .Distinct().Count() != 3)
                sb.AppendLine(
                    "Значения параметров ReplacementSettings/OriginalGroupName, ReplacementSettings/ReplaceAnswerGroupName, ReplacementSettings/ReplaceNumberGroupName должны быть разными");

            foreach (var fieldsByGroup in config.Fields.Where(f => f.Group != null).GroupBy(f => f.Group!.Name))
            {
                // Fields in the replace-number group must have ExpectedValues exactly equal to the
                // string "[0-9]" and a WithCells or WithoutCells type.
                if (fieldsByGroup.Key == config.ReplacementSettings.ReplaceNumberGroupName)
                    foreach (var vFld in fieldsByGroup)
                    {
                        if (vFld.ExpectedValues != "[0-9]")
                            sb.AppendLine(
                                $"В объекте Fields с именем '{vFld.Name}' и группой {fieldsByGroup.Key}, ExpectedValues должно быть числом");
                        if (vFld.Type != FieldTypesEnum.WithCells && vFld.Type != FieldTypesEnum.WithoutCells)
                            sb.AppendLine(
                                $"В объекте Fields с именем '{vFld.Name}' и группой {fieldsByGroup.Key}, Type должен быть WithCells или WithoutCells");
                    }

                // This applies to every group, not only the replacement ones: two fields in one
                // group with the same Number give one message for that group.
                if (fieldsByGroup.GroupBy(f => f.Group?.Number).Any(g => g.Count() > 1))
                    sb.AppendLine($"В группе '{fieldsByGroup.Key}' значения параметра Fields/Group/Number должны быть уникальными");
            }
        }

        // These lookups run even without ReplacementSettings. In that case both filters match the
        // same fields (those with no group or a null group name), so every number is found and
        // nothing is added.
        var replaceNumberGroupNumbers = config.Fields.Where(f => f.Group?.Name == config.ReplacementSettings?.ReplaceNumberGroupName)
            .Select(f => f.Group?.Number).Distinct().ToList();
        var replaceAnswerGroupNumbers = config.Fields.Where(f => f.Group?.Name == config.ReplacementSettings?.ReplaceAnswerGroupName)
            .Select(f => f.Group?.Number).Distinct().ToList();

        // Every Number used in the replace-number group needs a field with the same Number in the
        // replace-answer group. For example, numbers 1, 2 and 3 checked against answers 1 and 3
        // report only 2.
        foreach (var number in replaceNumberGroupNumbers)
        {
            if (!replaceAnswerGroupNumbers.Contains(number))
                sb.AppendLine(
                    $"Для поля с ReplaceNumberGroupName и Number = {number} отсутствует соответствующее поле с ReplaceAnswerGroupName.");
        }
        #endregion

        // Возвращаем результат
        if (sb.Length > 0)
        {
            // Error keeps every collected line in order, each one ended by a newline.
            result.Success = false;
            result.Error = sb.ToString();
        }

        return result;
    }
}
