/*
 * Declares an empty GridTemplateSource subclass, registered as the OGE grid template source.
 */
using Scan.Domain.Services;

namespace Scan.Domain.Oge.Services.GridTemplateSources
{
    internal class OgeGridTemplateSource : GridTemplateSource
    {

    }
}
