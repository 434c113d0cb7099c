/*
 * Supplies the embedded HTML report template Protocol23 through the StringResource lookup.
 */
using Shared.Domain.Services;
using Print.Domain.Shared.Reports;

namespace Print.Domain.Oge.Reports;

internal class Protocol23Source : StringResource, IProtocol23Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol23.html";
}
