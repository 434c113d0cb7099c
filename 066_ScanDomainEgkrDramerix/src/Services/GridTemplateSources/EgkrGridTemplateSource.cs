/*
 * Uses the shared grid template source unchanged under a type of this assembly.
 */
using Scan.Domain.Services;

namespace Scan.Domain.Egkr.Dramerix.Services.GridTemplateSources
{
    internal class EgkrGridTemplateSource : GridTemplateSource
    {
    }
}
