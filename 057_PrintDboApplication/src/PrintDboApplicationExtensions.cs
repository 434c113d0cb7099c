/*
 * Adds AutoMapper and scoped registrations for the print, test-print, key, report and repository
 * services to a service collection.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using PrintDbo.Application.Contracts.Services;
using PrintDbo.Application.Services;
using PrintDbo.Ef;
using Repository.Ef;

namespace PrintDbo.Application;

public static class PrintDboApplicationExtensions
{
    public static void ConfigurePrintDboApp(this IServiceCollection services)
    {
        // AutoMapper finds its mapping profiles by scanning the assembly that contains this code.
        var ass = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(ass);
            
        services.AddScoped<IPrintService, PrintService>();
        services.AddScoped<ITestPrintService, TestPrintService>();
        
        services.AddScoped<IDbo2KeyService, Dbo2KeyService>();
        
        // The scoped lifetime gives each scope one repository over PrintDboContext, shared by the
        // services resolved in that scope.
        services.AddScoped<IRepository<PrintDboContext>, Repository<PrintDboContext>>();
        services.AddScoped<IReportService, ReportService>();
    }
}
