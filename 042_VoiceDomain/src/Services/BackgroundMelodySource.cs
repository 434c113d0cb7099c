/*
 * Loads background melodies that are embedded as manifest resources in this assembly.
 * GetFileNamesAsync lists the resource names containing "Melody" in sorted order, and each of
 * those full names can be passed to GetBackgroundMelodyAsync, which reads that resource's whole
 * content into a File.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Services;
using File = Voice.Domain.Shared.Models.File;

namespace Voice.Domain.Services;

internal class BackgroundMelodySource : IBackgroundMelodySource
{
    /// <summary>
    /// fileName must be the exact manifest resource name, not a fragment.
    /// </summary>
    public async Task<File> GetBackgroundMelodyAsync(string fileName)
    {
        var assembly = GetType().Assembly;
        var stream = assembly.GetManifestResourceStream(fileName);
        try
        {
            var melody = new byte[stream.Length];

            await stream.ReadAsync(melody, 0, (int)stream.Length);

            return new File
            {
                Name = fileName,
                Data = melody
            };
        }
        finally
        {
            // The resource stream is disposed whether reading succeeds or throws.
            if(stream != null)
                await stream.DisposeAsync();
        }
    }

    public List<string> GetFileNamesAsync()
    {
        var assembly = GetType().Assembly;

        var names = assembly.GetManifestResourceNames();

        // The match is case-sensitive, and sorting gives callers a stable order.
        return names
            .Where(r => r.Contains("Melody", StringComparison.InvariantCulture))
            .ToList()
            .OrderBy(r => r)
            .ToList();
    }
}
