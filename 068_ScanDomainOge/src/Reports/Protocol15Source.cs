/*
 * Names the protocol 15 HTML template resource served as IProtocol15Source.
 */
using Scan.Domain.Shared.Contracts.Reports;
using Shared.Domain.Services;

namespace Scan.Domain.Oge.Reports;

internal class Protocol15Source : StringResource, IProtocol15Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol15.html";
}
