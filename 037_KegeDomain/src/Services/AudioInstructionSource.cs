/*
 * Finds the audio instruction file embedded in this assembly as a manifest resource and returns
 * its bytes, or null when the resource is absent.
 */
using Kege.Domain.Shared.Services;

namespace Kege.Domain.Services
{
    /// <summary>
    /// Возвращает аудфайл с нормативно-инструктивной частью, записанной экзаменатором
    /// </summary>
    public class AudioInstructionSource : IAudioInstructionSource
    {
        /// <summary>
        /// Отдает файл
        /// </summary>
        /// <returns>Массив байт файла аудиоинструкции</returns>
        public async Task<byte[]> Get()
        {
            var assembly = GetType().Assembly;
            // Substring match, because manifest names carry a namespace prefix; the first match
            // wins.
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(r => r.Contains("АЯ.ogg"));

            if (string.IsNullOrEmpty(resourceName))
            {
                return null;
            }

            await using var stream = assembly.GetManifestResourceStream(resourceName);

            if(stream == null)
            {
                return null;
            }

            // The buffer is sized to the whole resource, so one read fills it.
            var file = new byte[stream.Length];
            await stream.ReadAsync(file, 0, (int)stream.Length);

            return file;
        }
    }
}
