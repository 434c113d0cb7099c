/*
 * Reads an embedded resource from the assembly of the concrete subclass into a byte array, so each
 * template source only has to pick a file name. The stream is disposed on both success and
 * failure.
 */
using System.Reflection;

namespace PrintDbo.Domain.Services;

internal abstract class BlankTemplateSourceBase
{
    protected async Task<byte[]> GetTemplateAsync(string resourceName)
    {
        var assembly = GetType().Assembly;
        // Manifest resource names carry a namespace prefix, so the lookup matches by substring and
        // takes the first hit.
        var resFilename = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Contains(resourceName));

        if (string.IsNullOrEmpty(resFilename)) 
            throw new InvalidOperationException($"Фaйл ресурсов DemoKim {resourceName} не найден.");

        var template = assembly.GetManifestResourceStream(resFilename);
        
        try
        {
            if (template == null)
                throw new InvalidOperationException($"Не удалось загрузить DemoKim {resFilename}.");

            // The buffer is sized from the stream length, which is cast to int for ReadAsync.
            var b = new byte[template.Length];
            await template.ReadAsync(b, 0, (int)template.Length);
            
            return b;
        }
        finally
        {
            if (template != null) 
                await template.DisposeAsync();
        }
    }
}
