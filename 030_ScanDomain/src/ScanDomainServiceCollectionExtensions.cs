/*
 * Registers the scanning domain's services in a dependency injection container, meant to be called
 * once while the host's service collection is being built. AutoMapper profiles are found by
 * scanning this assembly. Every service here is added as transient, so each resolution creates a
 * new instance and no state is shared between consumers. Most entries bind a contract interface to
 * its implementation. The two barcode readers are registered by their concrete class, so consumers
 * resolve them by class rather than through an interface.
 */
namespace Scan.Domain;

using System.Reflection;

using Microsoft.Extensions.DependencyInjection;

using BarcodeReaders;

using Services;
using Services.BarcodeReader;
using Services.BlankTypeDetector;
using Services.ProcessImage;
using Services.ReportBuilders;
using Services.ScanStatistic;
using Services.ScanStatistic.StatsBuilders;
using Services.Sorting;
using Services.TestPage;

using Shared.Contracts;
using Shared.Contracts.BarcodeReader;
using Shared.Contracts.BlankTypeDetector;
using Shared.Contracts.ProcessImage;
using Shared.Contracts.ReportBuilders;
using Shared.Contracts.ScanStatistic;
using Shared.Contracts.Sorting;
using Shared.Contracts.TestPage;

/// <summary> Класс расширения для работы с коллекцией сервисов в контексте предметной области "Сканирование" </summary>
public static class ScanDomainServiceCollectionExtensions
{
    /// <summary> Конфигурация сервисов предметной области "Сканирование" </summary>
    /// <param name="services"> Коллекция сервисов </param>
    public static void ConfigureScanDomain(this IServiceCollection services)
    {
        // The executing assembly is this domain library, so only mapping profiles defined here are
        // registered.
        var assembly = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(assembly);

        //Scan Statistic
        services.AddTransient<IStaffStatsBuilder, StaffStatsBuilder>();
        services.AddTransient<ITestStatsBuilder, TestStatsBuilder>();
        services.AddTransient<IAuditoriumStatsBuilder, AuditoriumStatsBuilder>();

        services.AddTransient<IImageOrientationService, ImageOrientationService>();
        services.AddTransient<IScannerOptionsService, ScannerOptionsService>();
        services.AddTransient<IImageService, ImageService>();
        services.AddTransient<IBarcodeReaderService, BarcodeReaderService>();
        // These readers are registered without an interface and must be requested by their
        // concrete type.
        services.AddTransient<Ean13Reader>();
        services.AddTransient<QrReader>();
        services.AddTransient<IBlankTypeService, BlankTypeService>();
        services.AddTransient<IFormPageDetector, FormPageDetector>();

        services.AddTransient<IBlankSubTypeDetector, BlankSubTypeDetector>();
        services.AddTransient<IBlankTypeDetector, BlankTypeDetector>();
        services.AddTransient<ITechReadyActBuilder, TechReadyActBuilder>();

        services.AddTransient<IStatisticCalcService, StatisticCalcService>();
        services.AddTransient<IStatisticBuildService, StatisticBuildService>();
        services.AddTransient<IBlankPointsService, BlankPointsService>();
        services.AddTransient<IBlankQrVerificationService, BlankQrVerificationService>();

        //sorting services
        services.AddTransient<ISortingService, SortingService>();

        services.AddTransient<ITestPageSource, TestPageSource>();

        services.AddTransient<IPrintJournalReader, PrintJournalReader>();

        // The implementation bound here accepts every recognition result, so no reference-point
        // check is applied through this registration.
        services.AddTransient<IReferencePointsChecker, EmptyReferencePointsChecker>();
    }
}
