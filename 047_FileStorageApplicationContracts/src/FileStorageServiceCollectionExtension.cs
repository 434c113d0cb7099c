/*
 * Registers AutoMapper with the Profile classes found in this assembly, so the file mapping
 * profile is picked up by scanning.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace FileStorage.Application.Contracts
{
    public static class FileStorageServiceCollectionExtension
    {
        public static void FileStorageExtension(this IServiceCollection services)
        {
            var assembly = typeof(FileStorageServiceCollectionExtension).Assembly;
            services.AddAutoMapper(assembly);
        }
    }
}
