/*
 * Reads the embedded CheckPrintRange.pdf from the assembly of the runtime type, so a subclass in
 * another assembly reads its own resource.
 */
using System.Threading.Tasks;
using Kim.Extension;
using Print.Domain.Shared.Services;

namespace Print.Domain.Oge.Services;

public class CheckRangePageSource : ICheckRangePageSource
{
    public virtual async Task<byte[]> GetTemplateAsync()
    {
        return await EmbadedResuorces.GetAsync("CheckPrintRange.pdf", GetType().Assembly);
    }
}
