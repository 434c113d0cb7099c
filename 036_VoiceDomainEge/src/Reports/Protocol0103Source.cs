/*
 * Names, through the StringResource base, the embedded HTML template used for the 0103 protocol.
 */
using Shared.Domain.Services;
using Voice.Domain.Shared.Reports;

namespace Voice.Domain.Ege.Reports;

internal class Protocol0103Source : StringResource, IProtocol0103Source
{
	protected override string ResourceName => "Resources.ReportTemplates.Protocol0103.html";
}
