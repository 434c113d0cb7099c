/*
 * Declares an async lookup that maps blank arguments to a template name string.
 */
using System.Threading.Tasks;
using Recognition.Application.Contracts.Models;

namespace Recognition.Application.Contracts.Services;

public interface ITemplateNameReader
{
    Task<string> GetTemplateName(RecognitionArgs args);
}
