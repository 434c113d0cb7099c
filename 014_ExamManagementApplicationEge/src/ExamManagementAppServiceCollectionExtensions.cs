/*
 * Wires the EGE variant of exam management into a dependency-injection container by invoking each
 * layer's registration extension in sequence, passing configuration only to the EF layer.
 */
using ExamManagement.Application.Services;
using ExamManagement.Domain;
using ExamManagement.Ef;
using ExamSchedule.Ege;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Ege;

namespace ExamManagement.Application.Ege;

public static class ExamManagementAppServiceCollectionExtensions
{
	public static void ConfigureExamManagementEge(this IServiceCollection services
		, IConfiguration config)
	{
		services.ConfigureExamScheduleEge();
		services.ConfigureExamManagementEf(config);
		services.ConfigureExamManagement();
		services.ConfigureExamManagementDomain();
		// Scoped lifetime gives one SettingsService per scope, shared by all resolutions within
		// it.
		services.AddScoped<ISettingsService, SettingsService>();
		services.ConfigureExamManagementDomainEge();
	}
}
