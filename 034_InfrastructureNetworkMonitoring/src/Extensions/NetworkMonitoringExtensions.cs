/*
 * Registers SignalR and one shared NetworkMonitorService, then exposes NetworkHub at /networkHub
 * so clients can start and stop monitoring through it.
 */
using Infrastructure.NetworkMonitoring.Hubs;
using Infrastructure.NetworkMonitoring.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;

namespace Infrastructure.NetworkMonitoring.Extensions;

public static class NetworkMonitoringExtensions
{
    public static IServiceCollection AddNetworkMonitoring(this IServiceCollection services)
    {
        services.AddSignalR();
        // Registered as a singleton so each hub instance, created per call, controls the same loop
        // and cancellation state.
        services.AddSingleton<NetworkMonitorService>();
        return services;
    }
    public static IEndpointRouteBuilder MapNetworkMonitoring(this IEndpointRouteBuilder endpoints)
    {
        endpoints.MapHub<NetworkHub>("/networkHub");
        return endpoints;
    }
}
