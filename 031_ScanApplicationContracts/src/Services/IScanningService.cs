/*
 * Contract with one member, which starts a scan from a StartScanRequest.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;
public interface IScanningService
{
    Task StartScanAsync(StartScanRequest request);
}
