/*
 * Registers the OGE scanning services in a dependency-injection container, on top of the shared
 * scan-domain registrations. AutoMapper profiles are found in this assembly. ConfigureScanDomain
 * then adds the common services. After that, OGE-specific implementations are added or swapped in
 * for statistics builders, blank detection, notifications, help resources, protocol sources,
 * report builders, test forms, export and grid templates. The call order matters: each Replace
 * call can only override a registration that already exists when it runs.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Scan.Domain.Oge.Export;
using Scan.Domain.Oge.NotificationBuilders;
using Scan.Domain.Oge.Reports;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Contracts.Helps;
using Scan.Domain.Shared.Contracts.Notifications;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Contracts.Reports;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Contracts.TestForms;
using System;
using System.Reflection;
using Scan.Domain.Oge.Services.TestForms;
using Scan.Domain.Shared.Contracts.GridTemplateSources;
using Scan.Domain.Oge.Services.GridTemplateSources;
using Scan.Domain.Oge.Services.ScanStatistic;
using Scan.Domain.Oge.Services.Notifications;
using Scan.Domain.Oge.Services.Helps;
using Scan.Domain.Oge.Services.BlankTypeDetector;
using Scan.Domain.Oge.ScanStatistic;
using Data.Transfer.Enities;

namespace Scan.Domain.Oge
{
    public static class ScanDomainOgeServiceContractExtensions
    {
        public static void ConfigureScanDomainOge(this IServiceCollection services)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Scans the executing assembly, which is this OGE library, for AutoMapper profiles.
            services.AddAutoMapper(assembly);
            // Must run before the Replace calls below; if it ran afterwards, its later
            // registrations would win over the OGE ones when a single service is resolved.
            services.ConfigureScanDomain();
            // Replace removes the first existing registration for the same interface and adds the
            // OGE type in its place; if there is none, it simply adds it.
            services.AddSingleton<IDataPackageSerialiser, DataPackageSerialiser>();            services.Replace(ServiceDescriptor.Transient<IBlankTypeDetector, BlankTypeDetector>());
            services.AddTransient<IBlankConfiguration, BlankConfiguration>();
            services.Replace(ServiceDescriptor.Transient<IAuditoriumStatsBuilder, AuditoriumStatsBuilder>());
            services.Replace(ServiceDescriptor.Transient<ITestStatsBuilder, TestStatsBuilder>());
            services.Replace(ServiceDescriptor.Transient<IStaffStatsBuilder, StaffStatsBuilder>());
            // Plain Add keeps any earlier registration for the same interface, and a single
            // resolve returns the last one added, which is this one.
            services.AddTransient<IStatItemFactory<IFilterable>, StatItemFactory>();
            services.AddTransient<INotificationService, NotificationService>();
            services.AddTransient<IHelpResourceService, HelpResourceService>();
            services.AddTransient<IProtocol0102Source, Protocol0102Source>();
            services.AddTransient<IProtocol1501Source, Protocol1501Source>();
            services.AddTransient<IProtocol15Source, Protocol15Source>();
            services.AddTransient<IProtocol15StaffSource, Protocol15StaffSource>();
            services.AddTransient<IProtocol0102ReportModelBuilder, Protocol0102ReportModelBuilder>();
            services.AddTransient<IProtocol15ReportModelBuilder, Protocol15ReportModelBuilder>();
            services.AddTransient<IProtocol1501ReportModelBuilder, Protocol1501ReportModelBuilder>();
            services.AddTransient<ITestFormsRepository, TestFormsRepository>();
            services.AddTransient<IExportPackageBuilder, ExportPackageBuilder>();
            services.AddTransient<IExportTestPackageBuilder, ExportTestPackageBuilder>();
            services.AddTransient<IGridTemplateSource, OgeGridTemplateSource>();
        }
    }
}
