/*
 * Registers the shared application services with the dependency-injection container: AutoMapper
 * profiles from this assembly, several singletons, two scoped services, and a removable-drive
 * service chosen by operating system. A separate method registers the print-register service, so a
 * host that needs it calls both methods.
 */
using Microsoft.Extensions.DependencyInjection;
using Shared.Application.Contracts.Services;
using Shared.Application.Services;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Shared.Application;

public static class SharedApplicationServiceCollectionExtensions
{
    public static void ConfigureSharedApplicationServices(this IServiceCollection services)
    {
        // Only profiles in the assembly that holds this class are scanned, not the calling
        // assembly's.
        Assembly executingAssembly = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(executingAssembly);

        services.AddSingleton<IApiRegistrationService, ApiRegistrationService>();
        services.AddSingleton<IComputerInfoService, ComputerInfoService>();
        services.AddSingleton<ISoftwareVersionService, SoftwareVersionService>();
        services.AddSingleton<ICacheScopeManager, CacheScopeManager>();
        services.AddSingleton<IFileSaver, FileSaver>();
        services.AddScoped<CupsSettingsService>();
        services.AddScoped<VirtDetector>();

        // On any platform other than Windows or Linux, no removable-drive implementation is
        // registered.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            services.AddSingleton<IRemovableDriveInfoService, RemovableDriveInfoWinService>();
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            services.AddSingleton<IRemovableDriveInfoService, RemovableDriveInfoLinuxService>();
        }
    }

    public static void ConfigurePrintRegisterARM(this IServiceCollection services)
    {
        services.AddScoped<IPrintRegisterService, PrintRegisterARM>();
    }
}
