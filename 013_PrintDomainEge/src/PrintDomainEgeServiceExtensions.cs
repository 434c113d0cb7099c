/*
 * Registers the exam-specific printing services in a dependency-injection container. It first
 * calls the shared printing registration and then adds builders for blanks, KIM pages and check
 * pages, plus the sources for templates and protocols. Every service here is transient except the
 * check-range page source, which is scoped.
 */
using Microsoft.Extensions.DependencyInjection;
using Print.Domain.Ege.Reports;
using Print.Domain.Ege.Services;
using Print.Domain.Shared.Reports;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege;

public static class PrintDomainEgeServiceExtensions
{
    public static void ConfigurePrintDomainEge(this IServiceCollection services)
    {
        // The shared registration runs first, so the shared services it adds are in place before
        // the exam-specific ones that build on them.
        services.ConfigurePrintDomain();
            
        services.AddTransient<IKimBuilder, KimBuilder>();
        services.AddTransient<IDemoKimBuilder, DemoKimBuilder>();

        // Each resolution creates a new blank builder. Whether its IPdfBuilder is also new depends
        // on how that interface is registered.
        services.AddTransient<IBlankTestBuilder, BlankTestBuilder>();
        services.AddTransient<IBlankRegBuilder, BlankRegBuilder>();
        services.AddTransient<IBlank1Builder, Blank1Builder>();
        services.AddTransient<IBlank2Sh1Builder, Blank2Sh1Builder>();
        services.AddTransient<IBlank2Sh2Builder, Blank2Sh2Builder>();

        services.AddTransient<IMainPageKimBuilder, MainPageKimBuilder>();
        services.AddTransient<ICheckPageKimBuilder, CheckPageKimBuilder>();

        services.AddTransient<IDemoBlankTemplateSource, DemoBlankTemplateSource>();
        services.AddTransient<IDemoKimTemplateSource, DemoKimTemplateSource>();
        services.AddTransient<IDemoKimMetadataReader, DemoKimMetadataReader>();
        // Scoped, so all consumers within one scope share a single instance.
        services.AddScoped<ICheckRangePageSource, CheckRangePageSource>();

        services.AddTransient<IProtocol0101Source, Protocol0101Source>();
        services.AddTransient<IProtocol23Source, Protocol23Source>();
        services.AddTransient<IProtocol2301Source, Protocol2301Source>();


    }
}
