/*
 * Registers the certificate package parser as transient; it keeps no fields, so each resolve gets
 * a fresh parser.
 */
using ExamManagement.Domain.Services;
using ExamManagement.Domain.Shared.Services;
using Microsoft.Extensions.DependencyInjection;

namespace ExamManagement.Domain;

public static class ExamManagementDomainServiceCollectionExtensions
{
    public static void ConfigureExamManagementDomain(this IServiceCollection services)
    {
        services.AddTransient<ICertificatePackageParser, CertificatePackageParser>();
    }
}
