/*
 * Registers this assembly's AutoMapper profiles and the report and printed-sync services with the
 * dependency injection container during startup.
 */
using Microsoft.Extensions.DependencyInjection;
using PrintAndScan.Application.Contracts.Services;
using PrintAndScan.Application.Services;
using System.Reflection;

namespace PrintAndScan.Application
{
    public static class PrintAndScanApplicationExtensions
    {
        public static void ConfigurePrintAndScanApp(this IServiceCollection services)
        {
            var a = Assembly.GetExecutingAssembly();

            // Scans this assembly for mapping profiles.
            services.AddAutoMapper(a);

            services.AddScoped<IReportService, ReportService>();
            services.AddScoped<ISyncPrintedService, SyncPrintedService>();
        }
    }
}
