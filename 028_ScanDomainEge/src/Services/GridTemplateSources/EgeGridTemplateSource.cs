/*
 * Adds nothing to GridTemplateSource; all of its behaviour comes from the base class.
 */
using Scan.Domain.Services;

namespace Scan.Domain.Ege.Services.GridTemplateSources;

internal class EgeGridTemplateSource : GridTemplateSource
{
}
