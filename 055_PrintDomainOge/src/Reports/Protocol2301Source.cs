/*
 * Supplies the embedded HTML report template Protocol2301 through the StringResource lookup.
 */
using Shared.Domain.Services;
using Print.Domain.Shared.Reports;

namespace Print.Domain.Oge.Reports;

internal class Protocol2301Source : StringResource, IProtocol2301Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol2301.html";
}
