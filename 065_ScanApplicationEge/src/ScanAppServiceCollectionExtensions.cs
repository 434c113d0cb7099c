/*
 * Registers the Ege scan services by running four registration extensions in turn. It then puts
 * the Ege FormTypeBuilder into the IFormTypeBuilder slot as a scoped service.
 */
using ExamSchedule.Ege;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Scan.Application.Contracts.Services;
using Scan.Application.Ege.Services;
using Scan.Domain.Ege;
using Scan.Ef;

namespace Scan.Application.Ege;

public static class ScanAppServiceCollectionExtensions
{
    public static void ConfigureScanEge(this IServiceCollection services, IConfiguration config)
    {
        services.ConfigureExamScheduleEge();
        services.ConfigureScan();
        services.ConfigureScanDomainEge();
        services.ConfigureScanEf(config);
        // Replace drops the first existing IFormTypeBuilder registration, so it must run after the
        // calls above.
        services.Replace(ServiceDescriptor.Scoped<IFormTypeBuilder, FormTypeBuilder>());
    }
}
