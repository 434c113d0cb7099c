using Kim.Common.Infrastructure.Enums.Common;
using PrintDbo.Domain.Shared.Services;

namespace PrintDbo.Domain.Services;

internal class BlankTemplateSource : BlankTemplateSourceBase, IBlankTemplateSource
{
    /// <inheritdoc />
    public async Task<byte[]> GetTemplateAsync(BlankKind blankKind, bool isApprobation)
    {
        // Approbation and PostponingChin pick one of four names; lookup takes the first resource
        // whose name contains the text.
        var resourceName = isApprobation && blankKind == BlankKind.PostponingChin
            ? "AdditionalBlankApprobationChina"
            : isApprobation && blankKind != BlankKind.PostponingChin
                ? "AdditionalBlankApprobation"
                : !isApprobation && blankKind == BlankKind.PostponingChin
                    ? "AdditionalBlankChina"
                    : "AdditionalBlank";
        
        return await GetTemplateAsync(resourceName);
    }
}
