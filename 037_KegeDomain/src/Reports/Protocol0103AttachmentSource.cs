/*
 * Names the resource holding the HTML template for the protocol 0103 attachment report.
 */
using Shared.Domain.Services;

using Kege.Domain.Shared.Reports;

namespace Kege.Domain.Reports;

public class Protocol0103AttachmentSource : StringResource, IProtocol0103AttachmentSource
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol0103Attachment.html";
}
