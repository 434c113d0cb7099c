/*
 * Registers the services for the GIA-11 exam variant in a dependency injection container, and
 * later asks the configuration service to grant folder permissions. ConfigureAppEge first binds
 * five variant-specific singletons, then calls the module registration extensions, then sets the
 * ApplicationOptions file and folder names. GrandFolderPermissionsAsync needs a provider built
 * from a collection that ConfigureAppEge has filled, because it resolves the IConfigurationService
 * registered there.
 */
using System;
using System.Threading.Tasks;
using App.Configuration.Ege.Services;
using Audio.Application.Ege;
using Crypto.Application.Gost;
using ExamManagement.Application.Ege;
using ExamManagement.Ef.Migration;
using FileStorage.Application.Contracts;
using FullPackage.Domain;
using FullPackage.Domain.Ege;
using Kege.Application;
using Kege.Domain;
using Kege.Ef;
using Kim.Compress.ZipOptions;
using Kim.Compress.ZipOptions.Ege;
using Kim.Serializer.Serializer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Print.Application.Ege;
using Print.Domain.Ege;
using Print.Ef;
using PrintAndScan.Application;
using PrintDbo.Application;
using PrintDbo.Domain;
using PrintDbo.Ef;
using Reports.Domain;
using Scan.Application.Ege;
using Shared.Application;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Shared.Application.Services;
using Shared.Domain;
using Shared.Ef.Ege.Services;
using Shared.Ef.Services;
using SymmetricKeys.Application.Melrilor;
using Voice.Application;
using Voice.Application.Ege;
using Voice.Domain;
using Voice.Domain.Ege;
using Voice.Ef;

namespace App.Configuration.Ege;

public static class AppConfigurationServiceCollectionExtension
{
    public static void ConfigureAppEge(this IServiceCollection services, IConfiguration config)
    {
        // LinuxVersion is registered as a concrete type because the ConfigurationServiceEge
        // constructor takes it. If a later module call registers one of these interfaces again,
        // the standard container returns the last registration when a single service is resolved.
        services
            .AddSingleton<IDbSettings, Shared.Ef.Ege.Services.DbSettings>()
            .AddSingleton<IBSerializer, CryptoSerializerEge>()
            .AddSingleton<IZipOptions, ZipOptionsEge>()
            .AddSingleton<IConfigurationService, ConfigurationServiceEge>()
            .AddSingleton<LinuxVersion>();

        services.ConfigureSharedApplicationServices();
        services.ConfigureSharedDomain();
        services.ConfigureReports();

        services.ConfigureFullPackagesDomain();
        services.ConfigureFullPackagesDomainEge();
        services.ConfigureSymmetricKeysEge(config);
        services.ConfigureExamManagementEge(config);
        services.ConfigureScanEge(config);
        services.ConfigurePrintEge();
        services.ConfigurePrintDomainEge();
        services.ConfigurePrintEf(config);
        services.ConfigurePrintAndScanApp();
        services.ConfigurePrintDboApp();
        services.ConfigurePrintDboDomain();
        services.ConfigurePrintDboEf(config);
        services.ConfigureAudioEge(config);
        services.ConfigureCryptoGost();
        services.FileStorageExtension();
        services.ConfigureVoiceApplication();
        services.ConfigureVoiceApplicationEge();
        services.ConfigureVoiceEf(config);
        services.ConfigureVoiceDomain();
        services.ConfigureVoiceDomainEge();

        services.ConfigureKegeApplication();
        services.ConfigureKegeDomain();
        services.ConfigureExamManagementDbMigration(config);
        services.ConfigureKegeEf(config);

        // Options delegates run in registration order when the options are first resolved. This
        // one therefore overrides these three values if an earlier Configure call for
        // ApplicationOptions set them. Names starting with a dot are hidden by default on Linux.
        services.Configure<ApplicationOptions>(opt =>
        {
            opt.Dbo2RegistryFileName = ".syscache2";
            opt.KimNumbersRegistryFileName = ".syscachek";
            opt.HiddenFolder = "/var/lib/.syscache-hoste";
        });
        services.ConfigurePrintRegisterARM();
    }

    /// <summary>
    /// Предоставляет необходимые разрешения на папки через службу конфигурации
    /// </summary>
    public static async Task GrandFolderPermissionsAsync(this IServiceProvider serviceProvider)
    {
        // GetRequiredService throws InvalidOperationException when no IConfigurationService is
        // registered. With ConfigureAppEge applied, it returns the singleton
        // ConfigurationServiceEge.
        await serviceProvider.GetRequiredService<IConfigurationService>().GrantFolderPermissions();
    }
}
