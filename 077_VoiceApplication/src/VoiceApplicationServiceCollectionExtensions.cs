/*
 * Registers the voice application's services in the dependency-injection container. AutoMapper
 * profiles are found by scanning this assembly, each service interface gets a scoped
 * implementation (one instance per scope), and the data package serialiser is one shared instance
 * for the whole container.
 */
using System.Reflection;
using Data.Transfer.Enities;
using Microsoft.Extensions.DependencyInjection;
using Voice.Application.Contracts.Services;
using Voice.Application.Contracts.Services.Preparation;
using Voice.Application.Services;
using Voice.Application.Services.Preparation;

namespace Voice.Application;

public static class VoiceApplicationServiceCollectionExtensions
{
    public static void ConfigureVoiceApplication(this IServiceCollection services)
    {
        // GetExecutingAssembly returns the assembly holding this code, so only mapping profiles
        // defined in it are picked up.
        var myAssembly = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(myAssembly);

        services.AddScoped<IVoiceTechKimChecker, VoiceTechKimChecker>();
        services.AddScoped<IBackgroundMelodyService, BackgroundMelodyService>();
        services.AddScoped<ITestVoiceService, TestVoiceService>();
        services.AddScoped<IVoiceTechKimService, VoiceTechKimService>();
        services.AddScoped<IInstructionService, InstructionService>();

        services.AddScoped<IVoiceKimService, VoiceKimService>();
        services.AddScoped<IReportService, ReportService>();
        services.AddScoped<IVoiceExportService, VoiceExportService>();
        services.AddScoped<IPackageService, PackageService>();

        services.AddSingleton<IDataPackageSerialiser, DataPackageSerialiser>();
    }
}
