/*
 * Reads the embedded demo metadata XML named by subject code from this assembly; for example, code
 * 5 gives ege_demokim_5.xml.
 */
using Kim.Extension;
using Print.Domain.Shared.Services;
using System.Reflection;

namespace Print.Domain.Ege.Services;

internal class DemoKimMetadataReader : IDemoKimMetadataReader
{
    public async Task<byte[]> ReadMetadataStream(int subjectCode)
    {
        return await EmbadedResuorces.GetAsync($"ege_demokim_{subjectCode}.xml", GetType().Assembly);
    }
}
