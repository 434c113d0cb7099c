/*
 * Exposes template mappings through the StringResource base, this class only naming the JSON
 * resource.
 */
using Recognition.Domain.Shared.Services;
using Shared.Domain.Contracts;
using Shared.Domain.Services;

namespace Recognition.Domain.Ege.Services
{
    internal class TemplateMappingsSource : StringResource, ITemplateMappingsSource
    {
        protected override string ResourceName => "TemplateMappings.json";
    }
}
