/*
 * Chooses the additional-blank PDF for a blank kind and an approbation flag, then loads it from
 * embedded resources through the base class.
 */
using Kim.Common.Infrastructure.Enums.Common;
using PrintDbo.Domain.Shared.Services;

namespace PrintDbo.Domain.Services;

internal class BlankTemplateSource : BlankTemplateSourceBase, IBlankTemplateSource
{
    /// <inheritdoc />
    public async Task<byte[]> GetTemplateAsync(BlankKind blankKind, bool isApprobation)
    {
        // There are four outcomes: China with approbation, any other kind with approbation, China
        // without, and the plain blank for all other cases.
        var resourceName = isApprobation && blankKind == BlankKind.China
            ? "AdditionalBlankApprobationChina.pdf"
            : isApprobation && blankKind != BlankKind.China
                ? "AdditionalBlankApprobation.pdf"
                : !isApprobation && blankKind == BlankKind.China
                    ? "AdditionalBlankChina.pdf"
                    : "AdditionalBlank.pdf";
        
        return await GetTemplateAsync(resourceName);
    }
}
