/*
 * Registers a singleton factory for SQLite-backed KegeDbContext instances, and a scoped repository
 * over that context.
 */
using Shared.Ef.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Repository.Ef;
using Shared.Ef.Services;

namespace Kege.Ef;

public static class KegeDbServiceCollectionExtensions
{
	public static void ConfigureKegeEf(this IServiceCollection services,
		IConfiguration config)
	{
		services.AddDbContextFactory<KegeDbContext>(
			(sp, opt) =>
			{
				var settings = sp.GetRequiredService<IDbSettings>();
				
				// The connection string joins the DbNames:AppDbPath path, the DbNames:AppDb name
				// and the IDbSettings password; GetRequiredService throws if IDbSettings is not
				// registered.
				var connectionStr =
					config["DbNames:AppDbPath"]
					.BuildConnectionString(
						config["DbNames:AppDb"],
						settings.GetPass());
				
				opt.UseSqlite(connectionStr);
			}, ServiceLifetime.Singleton);

		services.AddScoped<IRepository<KegeDbContext>, Repository<KegeDbContext>>();
	}
}
