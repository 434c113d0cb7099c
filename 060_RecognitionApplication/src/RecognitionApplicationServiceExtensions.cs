/*
 * Registers the recognition application layer with dependency injection: the AutoMapper profiles
 * found in this assembly, plus the recognition service and the template name reader, both as
 * singletons.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Recognition.Application.Contracts.Services;
using Recognition.Application.Services;
using System.Reflection;

namespace Recognition.Application;

public static class RecognitionApplicationServiceExtensions
{
    public static void ConfigureRecognitionApplication(this IServiceCollection services)
    {
        var thisAssembly = Assembly.GetExecutingAssembly();

        // Add AutoMapper
        services.AddAutoMapper(thisAssembly);

        // Add services
        services.AddSingleton<IRecognitionService, RecognitionService>();
        // Because both services are singletons, one RecognitionService instance, and the module it
        // creates, is shared by all callers.
        services.AddSingleton<ITemplateNameReader, TemplateNameReader>();
    }
}
