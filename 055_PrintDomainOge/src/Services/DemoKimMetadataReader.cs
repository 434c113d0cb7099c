/*
 * Reads the embedded XML demo metadata named after the subject code from this assembly as raw
 * bytes.
 */
using Kim.Extension;
using Print.Domain.Shared.Services;

namespace Print.Domain.Oge.Services;

internal class DemoKimMetadataReader : IDemoKimMetadataReader
{
    public async Task<byte[]> ReadMetadataStream(int subjectCode)
    {
        var bytes = await EmbadedResuorces.GetAsync($"oge_demokim_{subjectCode}.xml", GetType().Assembly);
        return bytes;
    }
}
