/*
 * Names the resource holding the HTML template for the K protocol report.
 */
using Kege.Domain.Shared.Reports;

using Shared.Domain.Services;

namespace Kege.Domain.Reports;

public class ProtocolKSource : StringResource, IProtocolKSource
{
    protected override string ResourceName => "Resources.ReportTemplates.ProtocolK.html";
}
