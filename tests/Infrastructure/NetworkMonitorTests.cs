/*
 * Checks that NetworkMonitorService broadcasts "internet-status" once after each start. A second
 * Start while the service is running sends nothing more, and a Start after Stop sends again.
 * RecordingHubContext serves as the SignalR hub context, the client set and the client proxy all
 * at once, and records the method name of every send.
 */
using Infrastructure.NetworkMonitoring.Hubs;
using Infrastructure.NetworkMonitoring.Services;
using Microsoft.AspNetCore.SignalR;

namespace Tests.Infrastructure;

public class NetworkMonitorTests
{
    [Fact]
    public async Task Monitor_BroadcastsTheFirstStateAgainAfterEachStart()
    {
        var hub = new RecordingHubContext();
        var monitor = new NetworkMonitorService(hub);

        monitor.Start();
        // A repeated Start while running must not send again; otherwise the final count would be
        // 3, not 2.
        monitor.Start();
        await hub.WaitForAsync(1);
        monitor.Stop();
        monitor.Start();
        await hub.WaitForAsync(2);
        monitor.Stop();

        Assert.All(hub.Sent, m => Assert.Equal("internet-status", m));
        // Two messages: one for the first run and one for the run after Stop.
        Assert.Equal(2, hub.Sent.Count);
    }

    private class RecordingHubContext : IHubContext<NetworkHub>, IHubClients, IClientProxy
    {
        public List<string> Sent { get; } = new();
        /// <summary>
        /// Every client selection returns this same object, so a send to any target lands in Sent.
        /// </summary>
        IHubClients IHubContext<NetworkHub>.Clients => this;
        IGroupManager IHubContext<NetworkHub>.Groups => null;
        public IClientProxy All => this;

        public Task SendCoreAsync(string method, object[] args, CancellationToken cancellationToken = default)
        {
            // Adds take a lock on the list, so concurrent sends cannot corrupt it.
            lock (Sent) Sent.Add(method);
            return Task.CompletedTask;
        }

        public async Task WaitForAsync(int count)
        {
            // Polls up to 100 times, every 50 ms (about 5 seconds), and returns even if the count
            // is never reached, so the asserts fail instead of the test hanging.
            for (var i = 0; i < 100 && Sent.Count < count; i++) await Task.Delay(50);
        }

        public IClientProxy AllExcept(IReadOnlyList<string> excludedConnectionIds) => this;
        public IClientProxy Client(string connectionId) => this;
        public IClientProxy Clients(IReadOnlyList<string> connectionIds) => this;
        public IClientProxy Group(string groupName) => this;
        public IClientProxy GroupExcept(string groupName, IReadOnlyList<string> excludedConnectionIds) => this;
        public IClientProxy Groups(IReadOnlyList<string> groupNames) => this;
        public IClientProxy User(string userId) => this;
        public IClientProxy Users(IReadOnlyList<string> userIds) => this;
    }
}
