/*
 * Registers the application layer with the dependency injection container. It first adds the
 * AutoMapper profiles found in this assembly, then binds each service interface to its
 * implementation. Every service is scoped, so each scope gets its own instance, except the data
 * package serialiser.
 */
using System.Reflection;
using Data.Transfer.Enities;
using Kege.Application.Contracts.Services;
using Kege.Application.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Kege.Application;

public static class KegeApplicationExtensions
{
    public static void ConfigureKegeApplication(this IServiceCollection services)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Only profiles in the assembly that holds this code are scanned, so mappings defined
        // elsewhere must be registered separately.
        services.AddAutoMapper(assembly);
   
        services.AddScoped<IKegeKimService, KegeKimService>();
        services.AddScoped<IReportService, ReportService>();
        services.AddScoped<IDemoKimService, DemoKimService>();
        services.AddScoped<IKegeTechKimService, KegeTechKimService>();
        services.AddScoped<IWorkingDirectoryService, WorkingDirectoryService>();
        services.AddScoped<IKegeSoftware, KegeSoftware>();
        services.AddScoped<IExportService, KegeExportService>();
        services.AddScoped<IPackageService, PackageService>();
        // A single serialiser instance is shared across all scopes and requests.
        services.AddSingleton<IDataPackageSerialiser, DataPackageSerialiser>();
        services.AddScoped<IAudioInstructionService, AudioInstructionService>();
        services.AddScoped<IExportSettings, ExportSettings>();
    }
}
