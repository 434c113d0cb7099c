/*
 * Reads files embedded in this assembly by partial name and turns two of them into demo KIM
 * models. The header file goes through KegeKimDeserializer into a KimStructure. The order file is
 * deserialized into an OrderStructure, and only the first region's set is returned.
 */
using Kege.Domain.Shared.Models.Kim;
using Kege.Domain.Shared.Services;
using Kim.Serializer.Serializer;
using System.Reflection;

namespace Kege.Domain.Services
{
    /// <summary>
    /// Источник файла демонстрационного КИМ
    /// </summary>
    internal class DemoKimSource : IDemoKimSource
    {
        public async Task<byte[]> GetFileAsync(string fileName)
        {
            var assembly = GetType().Assembly;
            // Matching is by substring, so a name such as "999.xml" picks the first resource whose
            // full name contains it.
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(r => r.Contains(fileName));

            // A missing resource yields null rather than an exception.
            if (resourceName == null)
            {
                return null;
            }

            await using var stream = assembly.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                return null;
            }

            var file = new byte[stream.Length];
            await stream.ReadAsync(file, 0, (int)stream.Length);

            return file;
        }

        /// <summary>
        /// Извлекает информацию о КИМ из его заголовка
        /// </summary>
        /// <returns>ИМ с распарсенным заголовком</returns>
        public async Task<KimStructure> GetKimMetadata()
        {
            var file = await GetFileAsync("999.xml");

            return KegeKimDeserializer.Deserialize(file);
        }

        /// <summary>
        /// Извлекает структуру заданий и ответов из демоКИМ
        /// </summary>
        /// <returns>Информация о структуре КИМ</returns>
        public async Task<SetStructure> GetKimInfo()
        {
            var file = await GetFileAsync("TechKims_25_Subjects.xml");
            var order = XSerializer.Deserialize<OrderStructure>(file);

            // An empty region list yields null through the null-conditional access.
            return order.ExamTechnologyCode.Exam.Regions.FirstOrDefault()?.Set;
        }
    }
}
