/*
 * Names the resource holding the HTML template for the K01 protocol report.
 */
using Kege.Domain.Shared.Reports;
using Shared.Domain.Services;

namespace Kege.Domain.Reports;

public class ProtocolK01Source : StringResource, IProtocolK01Source
{
    protected override string ResourceName => "Resources.ReportTemplates.ProtocolK01.html";
}
