/*
 * Names the protocol 0102 HTML template resource that the StringResource base serves as
 * IProtocol0102Source.
 */
using Scan.Domain.Shared.Contracts.Reports;
using Shared.Domain.Services;

namespace Scan.Domain.Oge.Reports;

internal class Protocol0102Source : StringResource, IProtocol0102Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol0102.html";
}
