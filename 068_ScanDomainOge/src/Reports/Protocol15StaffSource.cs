/*
 * Names the staff variant of the protocol 15 HTML template, served as IProtocol15StaffSource.
 */
using Scan.Domain.Shared.Contracts.Reports;
using Shared.Domain.Services;

namespace Scan.Domain.Oge.Reports;

internal class Protocol15StaffSource : StringResource, IProtocol15StaffSource
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol15_Staff.html";
}
