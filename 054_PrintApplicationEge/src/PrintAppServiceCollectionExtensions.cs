/*
 * Registers the base print application services first, then replaces their IReportService
 * registration with the scoped ReportService subclass so protocol 23 output gains a check page.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Print.Application.Contracts.Services;
using Print.Application.Ege.Services;

namespace Print.Application.Ege;

public static class PrintAppServiceCollectionExtensions
{
    public static void ConfigurePrintEge(this IServiceCollection services)
    {
        services.ConfigurePrintApplication();
        // Replace removes the first IReportService descriptor already registered, so it must run
        // after ConfigurePrintApplication; with no earlier registration it would only add this
        // one.
        services.Replace(ServiceDescriptor.Scoped<IReportService, ReportService>());
    }
}
