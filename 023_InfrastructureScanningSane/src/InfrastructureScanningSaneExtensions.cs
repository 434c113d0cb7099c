/*
 * Registers the scanning services with dependency injection and maps the SignalR hub that clients
 * use for scan notifications. AddScanningInfrastructure belongs in service setup, and
 * MapScanningInfrastructure belongs on the built app, because the hub route depends on AddSignalR
 * having run.
 */
using System.Collections.Concurrent;
using Infrastructure.Scanning.Sane.Hubs;
using Infrastructure.Scanning.Sane.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Scan.Application.Contracts.Services;

using Scan.Application.Contracts.Services.QueueService;

namespace Infrastructure.Scanning.Sane;

public static class InfrastructureScanningSaneExtensions
{
    public static Microsoft.Extensions.DependencyInjection.IServiceCollection AddScanningInfrastructure(
        this Microsoft.Extensions.DependencyInjection.IServiceCollection services)
    {
        
        services.AddSignalR();

        // The scanner implementation is chosen by operating system at startup: Linux gets
        // SaneScannerService, Windows gets FromFolderScannerService, and any other platform
        // registers no IScannerService at all.
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
        {
            services.AddSingleton<IScannerService, SaneScannerService>();
        }
        else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
        {
            services.AddSingleton<IScannerService, FromFolderScannerService>();
        }

        // As singletons, the queue, notifier and watcher are single instances shared by every
        // consumer, including the hosted worker registered below.
        services.AddSingleton<IScanQueue, ScanQueue>();
        services.AddSingleton<IScanNotificationService, SignalRScanNotificationService>();
        services.AddSingleton<IFileWatcher, FileWatcher>();
        services.AddHostedService<QueuedHostedService>();
       

        return services;
    }

    public static Microsoft.AspNetCore.Routing.IEndpointRouteBuilder MapScanningInfrastructure(
        this Microsoft.AspNetCore.Routing.IEndpointRouteBuilder endpoints)
    {
        // Clients connect to ScanHub at the fixed path /scanHub.
        endpoints.MapHub<Infrastructure.Scanning.Sane.Hubs.ScanHub>("/scanHub");
        return endpoints;
    }
}
