/*
 * Finds an embedded text resource by language and variant and returns its whole content as a
 * string. It returns null when no name matches and an empty string when the stream cannot be
 * opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Voice.Domain.Shared.Services;

namespace Voice.Domain.Services;

internal class TextResourceSource : ITextResourceSource
{
    public async Task<string?> GetResourceAsync(string lang, bool isOvz)
    {
        // For example, lang "RU" with isOvz false gives "ru.texts.standard", and the first
        // resource name containing it, ignoring case, is used.
        var resourceName = (lang + @".texts." + (isOvz ? "ovz" : "standard")).ToLower();
        var assembly = GetType().Assembly;
        var resourceNamespace = assembly.GetManifestResourceNames()
            .FirstOrDefault(n => n.Contains(resourceName, StringComparison.CurrentCultureIgnoreCase));
        if (string.IsNullOrEmpty(resourceNamespace))
        {
            return null;
        }

        var stream = assembly.GetManifestResourceStream(resourceNamespace);
        try
        {
            if (stream == null)
            {
                return string.Empty;
            }
            using var sr = new StreamReader(stream);
            return await sr.ReadToEndAsync();
        }
        finally
        {
            if (stream != null)
            {
                await stream.DisposeAsync();
            }
        }
    }
}
