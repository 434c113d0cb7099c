/*
 * Registers the PrintDBO domain services with scoped lifetime, so each DI scope gets its own
 * instances, including a blank package builder that keeps per-blank state between its calls.
 */
using Microsoft.Extensions.DependencyInjection;
using PrintDbo.Domain.Services;
using PrintDbo.Domain.Shared.Services;

namespace PrintDbo.Domain;

public static class PrintDboDomainServiceExtensions
{
    /// Конфигурация домена для PrintDBO микросервиса
    public static void ConfigurePrintDboDomain(this IServiceCollection services)
    {
        services.AddScoped<ITestBlankTemplateSource, TestBlankTemplateSource>();
        services.AddScoped<IBlankTemplateSource, BlankTemplateSource>();
        services.AddScoped<IBlankPackageBuilder, BlankPackageBuilder>();
    }
}
