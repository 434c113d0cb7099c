/*
 * Points the StringResource base at the Protocol2301 HTML report template by overriding its
 * resource name.
 */
using Print.Domain.Shared.Reports;
using Shared.Domain.Services;

namespace Print.Domain.Ege.Reports;

internal class Protocol2301Source:StringResource, IProtocol2301Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol2301.html";
}
