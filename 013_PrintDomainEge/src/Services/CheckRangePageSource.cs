using Print.Domain.Shared.Services;
using Kim.Extension;
using System.Threading.Tasks;

namespace Print.Domain.Ege.Services
{
    /// <summary>
    /// Класс для отображения тестовой страницы при печати диапазона стр.
    /// </summary>
    public class CheckRangePageSource : ICheckRangePageSource
    {
        public virtual async Task<byte[]> GetTemplateAsync()
        {
            // GetType() resolves to the runtime type, so a subclass in another assembly looks for
            // the file in that assembly.
            return await EmbadedResuorces.GetAsync("CheckPrintRange.pdf", GetType().Assembly);
        }
    }
}
