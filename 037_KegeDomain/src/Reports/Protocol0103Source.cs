/*
 * Names the resource holding the HTML template for the protocol 0103 report.
 */
using Kege.Domain.Shared.Reports;

using Shared.Domain.Services;

namespace Kege.Domain.Reports;

public class Protocol0103Source : StringResource, IProtocol0103Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol0103.html";
}
