/*
 * Returns the first embedded resource whose name contains "Test.ogg" as a File named "Test.ogg",
 * or null when none exists.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Services;
using File = Voice.Domain.Shared.Models.File;

namespace Voice.Domain.Services;

internal class TestVoiceSource : ITestVoiceSource
{
    private readonly string _resourceName = "Test.ogg";
    public async Task<File?> GetAsync()
    {
        var assembly = GetType().Assembly;
        var resourceNamespace = assembly.GetManifestResourceNames()
            .FirstOrDefault(r => r.Contains(_resourceName));
        // FirstOrDefault yields null when nothing matches, caught here.
        if (string.IsNullOrEmpty(resourceNamespace))
        {
            return null;
        }

        var stream = assembly.GetManifestResourceStream(resourceNamespace);
        try
        {
            var data = new byte[stream.Length];
            // Reads the whole resource in one call into a buffer sized from the stream's length.
            await stream.ReadAsync(data, 0, (int)stream.Length);
            return new File
            {
                Name = _resourceName,
                Data = data
            };
        }
        finally
        {
            // The stream is disposed whether the read succeeds or throws.
            if (stream != null)
            {
                await stream.DisposeAsync();
            }
        }
    }
}
