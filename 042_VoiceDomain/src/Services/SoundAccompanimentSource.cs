/*
 * Loads a sound accompaniment file from this assembly's embedded resources, finding it by a
 * fragment of its name.
 */
using System.Linq;
using System.Threading.Tasks;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Services;
using File = Voice.Domain.Shared.Models.File;

namespace Voice.Domain.Services;

internal class SoundAccompanimentSource : ISoundAccompanimentSource
{
    public async Task<File> GetSoundAccompanimentAsync(string fileName)
    {
        var assembly = GetType().Assembly;
            
        // Contains is an ordinal, case-sensitive substring test, and the first resource name that
        // matches is used, so a short fragment can pick an unintended resource.
        var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(r => r.Contains(fileName));
        // A missing resource gives null, not an exception.
        if (string.IsNullOrEmpty(resourceName))
            return null;
            
        var stream = assembly.GetManifestResourceStream(resourceName);
        try
        {
            var data = new byte[stream.Length];
            
            await stream.ReadAsync(data, 0, (int)stream.Length);

            return new File
            {
                Name = fileName,
                Data = data
            };
        }
        finally
        {
            if(stream != null)
                await stream.DisposeAsync();
        }
    }
}
