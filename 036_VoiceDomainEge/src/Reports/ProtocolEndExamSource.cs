/*
 * Names, through the StringResource base, the embedded HTML template for the end-of-exam protocol
 * report.
 */
using Shared.Domain.Services;
using Voice.Domain.Shared.Reports;

namespace Voice.Domain.Ege.Reports;

internal class ProtocolEndExamSource : StringResource, IProtocolEndExamSource
{
	protected override string ResourceName => "Resources.ReportTemplates.EndExamProtocol.html";
}
