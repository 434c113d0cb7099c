/*
 * Reads as text the first embedded manifest resource whose name contains ResourceName, taken from
 * the concrete subclass's assembly rather than this base class's. A missing name throws
 * InvalidOperationException, while a found name with no stream yields an empty string.
 */
using System.Reflection;
using System.Threading.Tasks;

using Shared.Domain.Contracts;

namespace Shared.Domain.Services
{
    public abstract class StringResource : IStringResource
    {
        protected abstract string ResourceName { get; }

        public async Task<string> GetResourceAsync()
        {
            var assembly = GetType().Assembly;

            string? resourceKey = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Contains(ResourceName));
            if (string.IsNullOrEmpty(resourceKey))
            {
                throw new InvalidOperationException(
                                $"Не удалось найти ресурс '{ResourceName}' в сборке {assembly.GetName().Name}.");
            }

            await using Stream? stream = assembly.GetManifestResourceStream(resourceKey);

            if (stream == null)
            {
                return string.Empty;
            }

            using var sr = new StreamReader(stream);

            return await sr.ReadToEndAsync();
        }
    }
}
