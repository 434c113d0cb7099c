/*
 * Wires the scan module into dependency injection and provides two startup helpers. ConfigureScan
 * registers AutoMapper profiles from this assembly, the EF repository over ScanDbContext, the
 * scoped application services, a singleton background task queue with its hosted consumer, and
 * implementations exposed to dependent modules. RegisterRecognitionApi and WriteDefaultScanner
 * work on a built provider, so they run after the container is built. The base URL that
 * RegisterRecognitionApi registers under the name "recognition" is the one GridTemplateService
 * later looks up.
 */
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Application.Contracts.Services.Preparation;
using Scan.Application.Contracts.Services.QueueService;
using Scan.Application.Services;
using Scan.Application.Services.Preparation;
using Scan.Application.Services.QueueService;
using Scan.Domain.Shared.Contracts;
using Shared.Application.Contracts.Services;

namespace Scan.Application
{
    /// <summary>
    /// Методы для регистрации API
    /// </summary>
    public static class ScanAppServiceCollectionExtensions
    {
        /// <summary>
        /// Регистрация всех сервисов
        /// </summary>
        /// <param name="services"><see cref="IServiceCollection"/></param>
        public static void ConfigureScan(this IServiceCollection services)
        {
            // GetExecutingAssembly is the assembly holding this class, so only mapping profiles
            // defined in it are picked up.
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Для регистрации всех профилей можно использовать один метот.
            services.AddAutoMapper(assembly);

            // Scoped, so each request scope gets its own repository, matching the scoped services
            // below that take it.
            services.AddScoped<Repository.Ef.IRepository<Scan.Ef.ScanDbContext>, Repository.Ef.Repository<Scan.Ef.ScanDbContext>>();
            services.AddScoped<IFormTypeBuilder, FormTypeBuilder>();
            services.AddScoped<Contracts.Services.IScanService, Services.ScanService>();
            services.AddScoped<IStatisticService, Services.StatisticService>();
            services.AddScoped<IScanAuditoriumService, Services.ScanAuditoriumService>();
            services.AddScoped<IUploadPrintJournalsService, UploadPrintJournalsService>();
            services.AddScoped<INotificationService, Services.NotificationService>();
            services.AddScoped<IScanProcessService, ScanProcessService>();
            services.AddScoped<IReportService, ReportService>();
            services.AddScoped<ITestPageScanService, TestPageScanService>();
            services.AddScoped<IScanExportService, ScanExportService>();
            services.AddScoped<IOriginalScanExportService, OriginalScanExportService>();
            services.AddScoped<ITestScanChecker, TestScanChecker>();
            services.AddScoped<ITestScanService, TestScanService>();
            services.AddScoped<IActivationCodeService, ActivationCodeService>();
            services.AddScoped<Contracts.Services.IScannerOptionsService, ScannerOptionsService>();
            services.AddScoped<IGridTemplateService, GridTemplateService>();
            // the scanner, its queue and file watcher come from the program that scans (AddScanningInfrastructure)
            services.AddScoped<IScanningService>(sp => ActivatorUtilities.CreateInstance<ScanningService>(sp));
            services.AddScoped<IHelpService, HelpService>();

            // Фоновые задачи
            services.AddHostedService<QueuedHostedService>();
            // Singleton, so the hosted QueuedHostedService and the scoped services that enqueue
            // work share one queue instance.
            services.AddSingleton<IBackgroundTaskQueue, BackgroundTaskQueue>();

            // Регистрация зависимых модулей
            services.AddScoped<Domain.Shared.Contracts.IScanService, Services.ScanService>();
            services.AddScoped<IScanStatsService, Services.StatisticService>();
            services.AddScoped<INextBlankVerificationService, NextBlankVerificationService>();
        }

        /// <summary>
        /// Адрес сервера распознавания из настроек (RecognitionApiBaseUrl)
        /// </summary>
        public static void RegisterRecognitionApi(this IServiceProvider provider, IConfiguration config)
        {
            // If the setting is absent, the configuration indexer yields null and that null is
            // passed on unchanged.
            provider.GetRequiredService<IApiRegistrationService>().RegisterApi("recognition", config["RecognitionApiBaseUrl"]);
        }

        /// <summary>
        /// Сканер по умолчанию
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static async Task WriteDefaultScanner(this IServiceProvider provider)
        {
            // A scope is created because ITestPageScanService is registered as scoped; the finally
            // block disposes it even when saving throws.
            var scope = provider.CreateScope();
            try
            {
                // GetService rather than GetRequiredService, so without a registration the default
                // scanner is simply not written.
                var scannerService = scope.ServiceProvider.GetService<ITestPageScanService>();
                if (scannerService != null) await scannerService.SaveScannerAsync(new Scanner { Name = "Test scanner", Model = "Model", Type = "TESTSCAN", Vendor = "Vendor" });
            }
            finally
            {
                scope.Dispose();
            }
        }
    }
}
