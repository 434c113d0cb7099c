/*
 * Runs one background loop that checks connectivity every two seconds and broadcasts an
 * internet-status message to all SignalR clients only when the result changes. Start and Stop
 * share a lock over the cancellation source, and Stop clears the last state so the next run
 * broadcasts again.
 */
using Microsoft.AspNetCore.SignalR;
using Infrastructure.NetworkMonitoring.Hubs;
using Infrastructure.NetworkMonitoring.Utils;
using Infrastructure.NetworkMonitoring.Exceptions;

namespace Infrastructure.NetworkMonitoring.Services;

public class NetworkMonitorService
{
    private readonly IHubContext<NetworkHub> _hubContext;
    private CancellationTokenSource? _cts;
    private readonly object _sync = new();
    private bool? _lastState;

    public NetworkMonitorService(IHubContext<NetworkHub> hubContext)
    {
        _hubContext = hubContext;
    }

    public void Start()
    {
        lock (_sync)
        {
            // A non-null source means a loop is already running, so a second Start does nothing.
            if (_cts != null) return;

            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            _ = Task.Run(() => MonitorLoop(token));
        }
    }

    public void Stop()
    {
        lock (_sync)
        {
            _cts?.Cancel();
            _cts = null;
            _lastState = null;
        }
    }

    private async Task MonitorLoop(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            bool current;
            try
            {
                current = await InternetChecker.CheckAsync();
            }
            catch(EthernetException)
            {
                // CheckAsync signals a connected device by throwing EthernetException, so that
                // case counts as connected; any other failure counts as disconnected.
                current = true;
            }
            catch
            {
                current = false;
            }

            if (_lastState != current)
            {
                _lastState = current;
                await _hubContext.Clients.All.SendAsync("internet-status", new { connected = current }, token);
            }

            // Cancelling the token makes this delay throw, which ends the loop.
            await Task.Delay(2000, token);
        }
    }
}
