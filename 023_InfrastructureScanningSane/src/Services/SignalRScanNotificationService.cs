/*
 * Sends scan-completed and scan-error events, each carrying the session id, to every client
 * connected to ScanHub. Each method returns the SendAsync task without awaiting it, so the caller
 * decides whether to await delivery.
 */
using Infrastructure.Scanning.Sane.Hubs;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Services;

namespace Infrastructure.Scanning.Sane.Services;

internal class SignalRScanNotificationService(IHubContext<ScanHub> hub, ILogger<SignalRScanNotificationService> logger)
    : IScanNotificationService
{
    public Task ScanCompleted(int scanSessionId)
    {
        logger.LogDebug("send scan completed");
        return hub.Clients.All.SendAsync("scanCompleted", scanSessionId);
    }

    public Task ScanError(int scanSessionId, string error)
    {
        logger.LogDebug($"send scan error: {error}");
        return hub.Clients.All.SendAsync("scanError", scanSessionId, error);
    }
}
