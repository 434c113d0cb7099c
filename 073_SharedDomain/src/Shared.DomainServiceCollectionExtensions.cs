/*
 * Registers the PDF builder, zip helper and keyword matcher as transient services, so each
 * resolution gets a new PdfBuilder with its own document state.
 */
using Microsoft.Extensions.DependencyInjection;

using Shared.Domain.Contracts;
using Shared.Domain.Contracts.Pdf;
using Shared.Domain.Pdf;
using Shared.Domain.Services;

namespace Shared.Domain
{
    public static class SharedServiceCollectionExtensions
    {
        public static void ConfigureSharedDomain(this IServiceCollection services)
        {
            services.AddTransient<IPdfBuilder, PdfBuilder>();

            services.AddTransient<IZipHelper, ZipHelper>();

            services.AddTransient<IMatcher<string>, KeywordMatcher>();
        }
    }
}
