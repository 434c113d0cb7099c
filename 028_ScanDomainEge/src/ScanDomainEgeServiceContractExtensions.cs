/*
 * Registers the EGE implementations of the shared scanning contracts in a dependency-injection
 * container, on top of the shared registrations made by ConfigureScanDomain. AutoMapper profiles
 * are registered first, then the shared domain is configured, then each EGE service is added.
 * Interfaces the shared layer may already bind are registered with Replace, which removes the
 * first existing registration of that service type and adds the new one. The other services use
 * plain AddTransient or AddSingleton. Every service except the serialiser is transient, so each
 * resolution gets a new instance.
 */
using System.Reflection;
using Data.Transfer.Enities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Scan.Domain.Ege.Export;
using Scan.Domain.Ege.Reports;
using Scan.Domain.Ege.Services.GridTemplateSources;
using Scan.Domain.Ege.Services.Helps;
using Scan.Domain.Ege.Services.Notifications;
using Scan.Domain.Ege.Services.ProcessImage;
using Scan.Domain.Ege.Services.ScanStatistic;
using Scan.Domain.Ege.Services.TestForms;
using Scan.Domain.Services;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Contracts.GridTemplateSources;
using Scan.Domain.Shared.Contracts.Helps;
using Scan.Domain.Shared.Contracts.Notifications;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Contracts.Reports;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Contracts.TestForms;
using IBlankConfiguration = Scan.Domain.Shared.Contracts.ScanStatistic.IBlankConfiguration;

namespace Scan.Domain.Ege;

public static class ScanDomainEgeServiceContractExtensions
{
    public static void ConfigureScanDomainEge(this IServiceCollection services)
    {
        // GetExecutingAssembly returns the assembly holding this code, so this call scans the EGE
        // assembly for mapping profiles.
        var assembly = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(assembly);
        // The Replace calls below must stay after this call. Replace only swaps a registration
        // that already exists when it runs. A registration added later for the same interface
        // would sit alongside the EGE one and would win when a single instance is resolved,
        // because the container uses the last registration.
        services.ConfigureScanDomain();
        // This is the one singleton here: a single serialiser instance lives for the container's
        // lifetime, so any state it holds is shared by every consumer.
        services.AddSingleton<IDataPackageSerialiser, DataPackageSerialiser>();
        // IBlankConfiguration is the ScanStatistic contract named by the alias in the using list.
        services.AddTransient<IBlankConfiguration, BlankConfiguration>();
        services.Replace(ServiceDescriptor.Transient<IAuditoriumStatsBuilder, AuditoriumStatsBuilder>());
        services.Replace(ServiceDescriptor.Transient<ITestStatsBuilder, TestStatsBuilder>());
        services.Replace(ServiceDescriptor.Transient<IStaffStatsBuilder, StaffStatsBuilder>());
        services.AddTransient<IStatItemFactory<IFilterable>, StatItemFactory>();
        services.AddTransient<INotificationService, NotificationService>();
        services.Replace(ServiceDescriptor.Transient<IImageOrientationService, ImageOrientationService>());
        services.AddTransient<IHelpResourceService, HelpResourceService>();
        services.AddTransient<IProtocol0102Source, Protocol0102Source>();
        services.AddTransient<IProtocol1501Source, Protocol1501Source>();
        services.Replace(ServiceDescriptor.Transient<IProtocol15StaffSource, Protocol15StaffSource>());
        services.AddTransient<IProtocol15Source, Protocol15Source>();
        services.AddTransient<IExportPackageBuilder, ExportPackageBuilder>();
        services.AddTransient<IExportTestPackageBuilder, ExportTestPackageBuilder>();
        // The class is qualified by namespace because its base class of the same name lives in
        // Scan.Domain.Services, which is also imported.
        services.AddTransient<ITestFormsRepository, Services.TestForms.TestFormsRepository>();
        services.Replace(ServiceDescriptor.Transient<IProtocol15ReportModelBuilder, Protocol15ReportModelBuilder>());
        services.Replace(ServiceDescriptor.Transient<IProtocol1501ReportModelBuilder, Protocol1501ReportModelBuilder>());
        services.Replace(ServiceDescriptor.Transient<IProtocol0102ReportModelBuilder, Protocol0102ReportModelBuilder>());
        // The checker bound here is the shared Scan.Domain.Services implementation, named in full.
        // Replace makes it the one resolved for IReferencePointsChecker, even if an earlier
        // registration bound something else.
        services.Replace(ServiceDescriptor.Transient<IReferencePointsChecker, Scan.Domain.Services.ReferencePointsChecker>());
        services.AddTransient<IGridTemplateSource, EgeGridTemplateSource>();
    }
}
