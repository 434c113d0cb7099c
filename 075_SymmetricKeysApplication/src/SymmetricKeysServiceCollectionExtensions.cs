/*
 * Registers the symmetric-key feature's services with dependency injection: AutoMapper mappings
 * from this assembly, the key service, and a repository and file service tied to
 * SymmetricKeysDbContext, all scoped.
 */
using FileStorage.Application.Contracts.Services;
using Microsoft.Extensions.DependencyInjection;
using Repository.Ef;
using SymmetricKeys.Application.Contracts.Services;
using SymmetricKeys.Application.Services;
using SymmetricKeys.Ef;
using System.Reflection;

namespace SymmetricKeys.Application
{
    public static class SymmetricKeysServiceCollectionExtensions
    {
        public static void ConfigureSymmetricKeys(this IServiceCollection services)
        {
            var thisAssembly = Assembly.GetExecutingAssembly();

            // AutoMapper scans the executing assembly, so mapping profiles must live in this
            // assembly to be found.
            services.AddAutoMapper(thisAssembly);

            services.AddScoped<ISymmetricKeyService, SymmetricKeyService>();

            services.AddScoped<IRepository<SymmetricKeysDbContext>, Repository<SymmetricKeysDbContext>>();

            // Registered by its concrete type only, so consumers must request
            // FileService<SymmetricKeysDbContext> itself rather than an interface.
            services.AddScoped<FileService<SymmetricKeysDbContext>>();
        }
    }
}
