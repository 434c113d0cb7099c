/*
 * Points the StringResource base at the Protocol0101 HTML report template by overriding its
 * resource name.
 */
using Print.Domain.Shared.Reports;
using Shared.Domain.Services;

namespace Print.Domain.Ege.Reports;

internal class Protocol0101Source:StringResource, IProtocol0101Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol0101.html";
}
