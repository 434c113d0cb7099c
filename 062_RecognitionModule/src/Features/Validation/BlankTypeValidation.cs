/*
 * Checks that a blank type has both a deserialized configuration and a template image under the
 * same key, collecting one error line per missing item into a single message.
 */
using System.Collections.Generic;
using System.Text;

using RecognitionModule.Core.Configuration;
using RecognitionModule.Features.Validation.Models;


namespace RecognitionModule.Features.Validation
{
    /// <summary>
    /// Валидация типа бланка
    /// </summary>
    internal static class BlankTypeValidation
    {
        /// <summary>
        /// Выполнить валидацию<br />
        /// Кодировка UTF-8
        /// </summary>
        /// <param name="blankType">Тип бланка</param>
        /// <param name="configList">Список конфигураций</param>
        /// <param name="templateList">Список шаблонов</param>
        /// <returns>Сведения об успешности валидации, ошибках</returns>
        internal static ValidationResult Validate(
                                                string blankType,
                                                Dictionary<string, Config> configList,
                                                Dictionary<string, byte[]> templateList)
        {
            // Success starts true and Error empty, so a type present in both dictionaries returns
            // this result untouched.
            var result =new ValidationResult { Success = true, Error = string.Empty };
            var errorSb= new StringBuilder();

            if (!configList.ContainsKey(blankType))
                errorSb.AppendLine("Не найден json для типа " + blankType);

            // Both checks run regardless of each other, so a type missing from both dictionaries
            // yields a two-line error.
            if (!templateList.ContainsKey(blankType))
                errorSb.AppendLine("Не найден шаблон-изображение для типа " + blankType);

            // Example: only the template missing gives Success false and an Error of that single
            // line, ending with the newline from AppendLine.
            if (errorSb.Length > 0)
            {
                result.Success = false;
                result.Error = errorSb.ToString();
            }

            return result;
        }
    }

}
