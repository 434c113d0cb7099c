/*
 * Loads a template as raw bytes from a resource embedded in the assembly that defines this class.
 * It returns null when the name is empty, when no resource matches or when the stream cannot be
 * opened.
 */
namespace Scan.Domain.Services;

using System.Reflection;

using Shared.Contracts.GridTemplateSources;

public class GridTemplateSource : IGridTemplateSource
{
    public async Task<byte[]> GetTemplateAsync(string templateName)
    {
        if (string.IsNullOrEmpty(templateName))
        {
            return null;
        }

        var assembly = GetType().Assembly;
        // Matching is by substring, so a short name can match several resources, and the first
        // name in the assembly's listing wins.
        var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Contains(templateName));
        if (string.IsNullOrEmpty(resourceName))
        {
            return null;
        }

        await using var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            return null;
        }

        var buf = new byte[stream.Length];
        await stream.ReadAsync(buf, 0, (int)stream.Length);
        return buf;
    }
}
