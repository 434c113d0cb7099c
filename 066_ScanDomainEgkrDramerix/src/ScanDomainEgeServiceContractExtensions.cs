/*
 * Registers this assembly's AutoMapper profiles and then switches a long set of service contracts
 * over to the implementations in this assembly. Every registration is transient, so each
 * resolution builds a new instance. Each Replace call removes the first existing registration for
 * that contract and adds the new one, or simply adds it when none exists. This method therefore
 * has to run after the shared registrations it overrides, because a registration added later for
 * the same contract is the one a single-service injection resolves.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Reports.Domain.Contracts;
using Scan.Domain.Egkr.Dramerix.Export;
using Scan.Domain.Egkr.Dramerix.NotificationBuilders;
using Scan.Domain.Egkr.Dramerix.Reports;
using Scan.Domain.Egkr.Dramerix.Services.GridTemplateSources;
using Scan.Domain.Egkr.Dramerix.Services.Helps;
using Scan.Domain.Egkr.Dramerix.Services.Notifications;
using Scan.Domain.Egkr.Dramerix.Services.ProcessImage;
using Scan.Domain.Egkr.Dramerix.Services.ScanStatistic;
using Scan.Domain.Egkr.Dramerix.Services.TestForms;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Contracts.GridTemplateSources;
using Scan.Domain.Shared.Contracts.Helps;
using Scan.Domain.Shared.Contracts.Notifications;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Contracts.Reports;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Contracts.TestForms;

namespace Scan.Domain.Egkr.Dramerix
{
    public static class ScanDomainEgeServiceContractExtensions
    {
        public static void ConfigureScanDomainEgkr(this IServiceCollection services)
        {
            var thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // AddAutoMapper scans the executing assembly, which is this one, for mapping profiles,
            // so mappings defined here are picked up together with the rest.
            services.AddAutoMapper(thisAssembly);
            
            // The blank configuration and the three statistics builders below are replaced
            // together, so auditorium, test and staff scan statistics all follow this assembly's
            // rules.
            services.Replace(ServiceDescriptor.Transient<IBlankConfiguration, BlankConfiguration>());
            
            services.Replace(ServiceDescriptor.Transient<IAuditoriumStatsBuilder, AuditoriumStatsBuilder>());
            services.Replace(ServiceDescriptor.Transient<ITestStatsBuilder, TestStatsBuilder>());
            services.Replace(ServiceDescriptor.Transient<IStaffStatsBuilder, StaffStatsBuilder>());
            services.Replace(ServiceDescriptor.Transient<IStatItemFactory<IFilterable>, StatItemFactory>());

            services.Replace(ServiceDescriptor.Transient<INotificationService, NotificationService>());

            services.Replace(ServiceDescriptor.Transient<IImageOrientationService, ImageOrientationService>());

            services.Replace(ServiceDescriptor.Transient<IHelpResourceService, HelpResourceService>());

            // Each protocol contract is replaced on its own, so leaving one line out keeps the
            // shared implementation for that contract only.
            services.Replace(ServiceDescriptor.Transient<IProtocol0102Source, Protocol0102Source>());
            services.Replace(ServiceDescriptor.Transient<IProtocol1501Source, Protocol1501Source>());
            services.Replace(ServiceDescriptor.Transient<IProtocol15StaffSource, Protocol15StaffSource>());
            services.Replace(ServiceDescriptor.Transient<IProtocol15Source, Protocol15Source>());

            services.Replace(ServiceDescriptor.Transient<IExportPackageBuilder, ExportPackageBuilder>());
            services.Replace(ServiceDescriptor.Transient<IExportTestPackageBuilder, ExportTestPackageBuilder>());

            services.Replace(ServiceDescriptor.Transient<ITestFormsRepository, TestFormsRepository>());

            services.Replace(ServiceDescriptor.Transient<IProtocol15ReportModelBuilder, Protocol15ReportModelBuilder>());
            services.Replace(ServiceDescriptor.Transient<IProtocol1501ReportModelBuilder, Protocol1501ReportModelBuilder>());
            services.Replace(ServiceDescriptor.Transient<IProtocol0102ReportModelBuilder, Protocol0102ReportModelBuilder>());

            // The grid template source maps to a type that adds nothing to its shared base, so the
            // base behaviour stays while the registration comes from here.
            services.Replace(ServiceDescriptor.Transient<IGridTemplateSource, EgkrGridTemplateSource>());
        }
    }
}
