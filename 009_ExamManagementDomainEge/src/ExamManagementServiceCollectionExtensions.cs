/*
 * Registers this assembly's checklist builder and module builder as transient services, overriding
 * any module builder registered earlier for the same interface.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ExamManagement.Domain.Ege.Services;
using ExamManagement.Domain.Shared.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace ExamManagement.Domain.Ege
{
    public static class ExamManagementServiceCollectionExtensions
    {
        public static void ConfigureExamManagementDomainEge(this IServiceCollection services)
        {
            services.AddTransient<IChecklistBuilder, ChecklistBuilder>();
            // Replace drops the first earlier IExamModuleBuilder registration and adds this one,
            // so it must run after the shared registrations.
            services.Replace(ServiceDescriptor.Transient<IExamModuleBuilder, ExamModuleBuilder>());
        }
    }
}
