/*
 * Registers the Ege instruction source and, for each of the three protocol reports, its template
 * source and its model builder in the container.
 */
using Microsoft.Extensions.DependencyInjection;
using Voice.Domain.Ege.Reports;
using Voice.Domain.Ege.Services;
using Voice.Domain.Shared.Reports;
using Voice.Domain.Shared.Services;
using Voice.Domain.Shared.Services.ReportBuilders;

namespace Voice.Domain.Ege
{
    public static class VoiceDomainEgeServiceCollectionExtensions
    {
        public static void ConfigureVoiceDomainEge(this IServiceCollection services)
        {
            services.AddScoped<IInstructionSource, InstructionSource>();

            services.AddScoped<IProtocol0103Source, Protocol0103Source>();
            // Scoped lifetime means one builder per scope, so Add calls made through one resolved
            // instance stay in its fields for every later user in the same scope.
            services.AddScoped<IProtocol0103ReportModelBuilder, Protocol0103ReportModelBuilder>();

            services.AddScoped<IProtocolEndExamUnusedSource, ProtocolEndExamUnusedSource>();
            services.AddScoped<IProtocolEndExamUnusedReportModelBuilder, ProtocolEndExamUnusedReportModelBuilder>();

            services.AddScoped<IProtocolEndExamSource, ProtocolEndExamSource>();
            services.AddScoped<IProtocolEndExamReportModelBuilder, ProtocolEndExamReportModelBuilder>();
        }
    }
}
