/*
 * Registers the exam-management application layer with the dependency injection container:
 * AutoMapper profiles from this assembly, the application services, checkers and token services, a
 * repository over ExamManagementDbContext, and one singleton hash repository. Each service is
 * scoped, so a request or scope gets its own instance along with its own repository and DbContext.
 */
using System.Reflection;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;
using ExamManagement.Application.Services;
using ExamManagement.Application.Services.Preparation;
using ExamManagement.Ef;
using Microsoft.Extensions.DependencyInjection;
using Repository.Ef;
using Shared.Application.Contracts.Services;

namespace ExamManagement.Application;

public static class ExamManagementServiceCollectionExtension
{
    public static void ConfigureExamManagement(
        this IServiceCollection services
    )
    {
        // GetExecutingAssembly is the assembly holding this code, so AutoMapper picks up only the
        // profiles defined alongside these services.
        var assembly = Assembly.GetExecutingAssembly();

        services.AddAutoMapper(assembly);

        services.AddScoped<IAppService, AppService>();
        services.AddScoped<IExamScheduleService, ExamScheduleService>();
        services.AddScoped<IStationExamsService, StationExamsService>();
        services.AddScoped<IEquipmentService, EquipmentService>();
        services.AddScoped<IAuditoriumService, AuditoriumService>();
        services.AddScoped<IInternetPackageService, InternetPackageService>();
        services.AddScoped<ICertificatePackageService, CertificatePackageService>();
        // The same class is registered under two interfaces, and each registration creates its own
        // scoped instance, so the two interfaces do not share one object within a scope.
        services.AddScoped<Domain.Shared.Services.ICertificatePackageService, CertificatePackageService>();
        services.AddScoped<IExamModulesService, ExamModulesService>();
        services.AddScoped<IFinishExamService, FinishExamService>();
        services.AddScoped<ITokenCertificateService, TokenCertificateService>();
        services.AddScoped<ITokenFileService, TokenFileService>();
        // As with the certificate package service, ITokenFileService and ITokenRepository resolve
        // to separate TokenFileService instances in one scope.
        services.AddScoped<ITokenRepository, TokenFileService>();
        services.AddScoped<IChecklistService, ChecklistService>();
        services.AddScoped<IAuditoriumCodeChecker, AuditoriumCodeChecker>();
        services.AddScoped<ITokenChecker, TokenChecker>();
        services.AddScoped<IActChecker, ActChecker>();
        services.AddScoped<IRepository<ExamManagementDbContext>, Repository<ExamManagementDbContext>>();
        services.AddScoped<IExamActivationService, ExamActivationService>();
        services.AddScoped<IPassportService, PassportService>();
        // The only singleton here lives for the whole application and must not take scoped
        // dependencies such as the repository registered above.
        services.AddSingleton<IComputerUniqueHashRepository, ComputerUniqueHashRepository>();
    }
}
