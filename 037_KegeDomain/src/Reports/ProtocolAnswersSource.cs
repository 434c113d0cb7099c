/*
 * Names the resource holding the HTML template for the KEGE answers protocol report.
 */
using Kege.Domain.Shared.Reports;

using Shared.Domain.Services;

namespace Kege.Domain.Reports;

internal class ProtocolAnswersSource : StringResource, IProtocolAnswersSource
{
    protected override string ResourceName => "Resources.ReportTemplates.ProtocolAnswersKege.html";
}
