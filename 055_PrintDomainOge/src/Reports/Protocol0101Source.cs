/*
 * Supplies the embedded HTML report template Protocol0101 through the StringResource lookup.
 */
using Shared.Domain.Services;
using Print.Domain.Shared.Reports;

namespace Print.Domain.Oge.Reports;

internal class Protocol0101Source : StringResource, IProtocol0101Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol0101.html";
}
