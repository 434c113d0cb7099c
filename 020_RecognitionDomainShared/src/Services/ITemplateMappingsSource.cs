using Shared.Domain.Contracts;

namespace Recognition.Domain.Shared.Services
{
    /// <summary>
    /// The text of TemplateMappings.json, which TemplateNameReader reads as a TemplateMapping.
    /// </summary>
    public interface ITemplateMappingsSource : IStringResource
    {
    }
}
