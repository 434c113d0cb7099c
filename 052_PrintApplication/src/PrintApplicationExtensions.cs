/*
 * Registers the print application's services in a dependency-injection container and provides a
 * startup step that stores a default printer record. AutoMapper profiles are scanned from this
 * assembly. The native printing service is chosen by the current operating system, and most of the
 * remaining services are registered as scoped.
 */
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Extensions.DependencyInjection;

using Print.Application.Contracts.Services;
using Print.Application.Contracts.Services.Preparation;
using Print.Application.Services;
using Print.Application.Services.Preparation;
using Print.Ef;

using Repository.Ef;

using Shared.Application.Contracts.Services;
using Shared.Application.Services;

namespace Print.Application;

public static class PrintApplicationExtensions
{
    public static void ConfigurePrintApplication(this IServiceCollection services)
    {
        // Only profiles in the assembly containing this code are scanned, so mapping profiles
        // defined in other assemblies are not picked up by this call.
        var currentAssembly = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(currentAssembly);

        // The platform check runs once, at registration time, and every operating system other
        // than Windows gets the Linux implementation.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            services.AddSingleton<IPrintingService, WindowsNativePrintingService>();
        }
        else
        {
            services.AddSingleton<IPrintingService, LinuxNativePrintingService>();
        }

        services.AddScoped<IRepository<PrintDbContext>, Repository<PrintDbContext>>();

        services.AddScoped<IPrintKimService, PrintKimService>();
        services.AddScoped<IPrintQueueService, PrintQueueService>();
        services.AddScoped<IReportService, ReportService>();
        services.AddScoped<ITestPagePrintService, TestPagePrintService>();
        services.AddScoped<IDemoKimPrintService, DemoKimPrintService>();
        services.AddScoped<ITestPrintInfoService, TestPrintInfoService>();

        // Transient, so each resolution creates a new instance, unlike the scoped services
        // registered around it.
        services.AddTransient<ICryptManager, CryptManager>();

        services.AddScoped<ICommandExecutor, CommandExecutor>();

        services.AddScoped<ITestPrintChecker, TestPrintChecker>();
        services.AddScoped<IPrintProtocol0101Checker, PrintProtocol0101Checker>();
    }

    public static async Task WriteDefaultPrinter(this IServiceProvider provider)
    {
        // The scoped service and anything it pulls in are resolved from a child scope that is
        // disposed when the method returns, so they do not outlive this call.
        using var scope = provider.CreateScope();
        var printService = scope.ServiceProvider.GetRequiredService<ITestPagePrintService>();

        // Saves a printer record with a fixed name through the test-page service.
        await printService.SavePrinterAsync(new() { Name = "Пустой принтер" });
    }
}
