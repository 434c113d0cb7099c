/*
 * Asynchronously fetches a grid template's bytes by template name.
 */
namespace Scan.Domain.Shared.Contracts.GridTemplateSources;
public interface IGridTemplateSource
{   
    Task<byte[]> GetTemplateAsync(string templateName);
}
