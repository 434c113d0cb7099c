/*
 * Registers the report services as transient, so each resolve creates a new builder or factory
 * instance.
 */
using Microsoft.Extensions.DependencyInjection;
using Reports.Application.Services.PrintProtocol;
using Reports.Application.Services.ReportModel;
using Reports.Domain.Contracts.Services;
using Reports.Domain.Services;

namespace Reports.Domain;

public static class ReportsServiceCollectionExtensions
{
    public static void ConfigureReports(this IServiceCollection services)
    {
        // Transient is cheap here because ReportBuilder keeps its Handlebars engine in a static
        // field that all instances share.
        services.AddTransient<IReportBuilder, ReportBuilder>();
        services.AddTransient<IReportModelFactory, ReportModelFactory>();
        services.AddTransient<IPrintProtocolFactory, PrintProtocolFactory>();
    }
}
