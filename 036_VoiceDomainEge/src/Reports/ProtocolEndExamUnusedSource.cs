/*
 * Names, via StringResource, the embedded HTML template for the unused end-of-exam protocol
 * variant.
 */
using Shared.Domain.Services;
using Voice.Domain.Shared.Reports;

namespace Voice.Domain.Ege.Reports;

internal class ProtocolEndExamUnusedSource : StringResource, IProtocolEndExamUnusedSource
{
	protected override string ResourceName => "Resources.ReportTemplates.EndExamProtocol_unused.html";
}
