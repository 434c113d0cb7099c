/*
 * Declares an asynchronous lookup that turns RecognitionArgs into a template name as a plain
 * string.
 */
using System.Threading.Tasks;
using Recognition.Application.Contracts.Models;

namespace Recognition.Application.Contracts.Services
{
    public interface ITemplateNameReader
    {
        Task<string> GetTemplateName(RecognitionArgs args);
    }
}
