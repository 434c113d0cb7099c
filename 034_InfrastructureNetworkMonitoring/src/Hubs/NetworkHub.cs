/*
 * Hub methods that let any connected client start or stop the shared monitor; status updates reach
 * clients from the service, not from these methods.
 */
using Infrastructure.NetworkMonitoring.Services;
using Microsoft.AspNetCore.SignalR;

namespace Infrastructure.NetworkMonitoring.Hubs;

public class NetworkHub : Hub
{
    private readonly NetworkMonitorService _monitor;

    public NetworkHub(NetworkMonitorService monitor)
    {
        _monitor = monitor;
    }

    public Task StartMonitoring()
    {
        _monitor.Start();
        return Task.CompletedTask;
    }

    public Task StopMonitoring()
    {
        _monitor.Stop();
        return Task.CompletedTask;
    }
}
