/*
 * Points the StringResource base at the Protocol23 HTML report template by overriding its resource
 * name.
 */
using Print.Domain.Shared.Reports;
using Shared.Domain.Services;

namespace Print.Domain.Ege.Reports;

internal class Protocol23Source:StringResource, IProtocol23Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol23.html";
}
