/*
 * Chooses the test blank PDF, the China variant only for Test_China and the plain test blank for
 * every other kind, and loads it through the shared resource loader.
 */
using Kim.Common.Infrastructure.Enums.Common;
using PrintDbo.Domain.Shared.Services;

namespace PrintDbo.Domain.Services;

internal class TestBlankTemplateSource : BlankTemplateSourceBase, ITestBlankTemplateSource
{
    /// <inheritdoc />
    public async Task<byte[]> GetTemplateAsync(BlankKind blankKind)
    {
        var resourceName = blankKind == BlankKind.Test_China
            ? "AdditionalBlankTestChina.pdf"
            : "AdditionalBlankTest.pdf";
        
        return await base.GetTemplateAsync(resourceName);
    }
}
