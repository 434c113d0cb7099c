/*
 * Registers the Oge print services in a dependency-injection container through one extension
 * method. It first runs the shared ConfigurePrintDomain setup, then maps each blank and page
 * builder, template source, metadata reader and protocol source interface to its implementation.
 */
using Microsoft.Extensions.DependencyInjection;
using Print.Domain.Oge.Reports;
using Print.Domain.Oge.Services;
using Print.Domain.Shared.Reports;
using Print.Domain.Shared.Services;
using ICheckRangePageSource = Print.Domain.Shared.Services.ICheckRangePageSource;

namespace Print.Domain.Oge;

public static class PrintDomainOgeServiceExtensions
{
    public static void ConfigurePrintDomainOge(this IServiceCollection services)
    {
        // Runs before the registrations below. When one instance is resolved,
        // Microsoft.Extensions.DependencyInjection uses the last registration of a service type,
        // so any line here overrides a same-interface entry from the shared setup.
        services.ConfigurePrintDomain();
        
        // Transient, so every resolution constructs a new builder object.
        services.AddTransient<IKimBuilder, KimBuilder>();
        
        services.AddTransient<IDemoKimBuilder, DemoKimBuilder>();
        
        services.AddTransient<IBlankTestBuilder, BlankTestBuilder>();
        services.AddTransient<IBlankRegBuilder, BlankRegBuilder>();
        services.AddTransient<IBlank1Builder, Blank1Builder>();
        services.AddTransient<IBlank2Sh1Builder, Blank2Sh1Builder>();
        services.AddTransient<IBlank2Sh2Builder, Blank2Sh2Builder>();
        
        services.AddTransient<IMainPageKimBuilder, MainPageKimBuilder>();
        services.AddTransient<ICheckPageKimBuilder, CheckPagePageKimBuilder>();

        services.AddTransient<IDemoBlankTemplateSource, DemoBlankTemplateSource>();
        services.AddTransient<IDemoKimTemplateSource, DemoKimTemplateSource>();
        services.AddTransient<IDemoKimMetadataReader, DemoKimMetadataReader>();
         
        // The only scoped entry: one CheckRangePageSource per scope. The using alias binds
        // ICheckRangePageSource to the Shared.Services interface.
        services.AddScoped<ICheckRangePageSource, CheckRangePageSource>();
         
        services.AddTransient<IProtocol0101Source, Protocol0101Source>();
        services.AddTransient<IProtocol23Source, Protocol23Source>();
        services.AddTransient<IProtocol2301Source, Protocol2301Source>();
    }
}
