/*
 * Empty SignalR hub; SignalRScanNotificationService pushes scan events to its clients through it.
 */
using Microsoft.AspNetCore.SignalR;

namespace Infrastructure.Scanning.Sane.Hubs;

public class ScanHub : Hub
{
}
