/*
 * Asks nmcli for each device's state and reports a connected device by throwing EthernetException
 * rather than returning true; on non-Linux systems, or when no device is connected, it returns
 * false.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Infrastructure.NetworkMonitoring.Exceptions;

namespace Infrastructure.NetworkMonitoring.Utils;

public static class InternetChecker
{
    public static async Task<bool> CheckAsync()
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            return false;

        var psi = new ProcessStartInfo
        {
            FileName = "nmcli",
            Arguments = "-t -f DEVICE,STATE device",
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        using var process = new Process { StartInfo = psi };
        process.Start();
        var output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();

        // With -t each line is colon-separated, e.g. "eth0:connected" splits into
        // ["eth0","connected"], so parts[1] is the state.
        foreach (var line in output.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = line.Split(':');
            if (parts.Length >= 2 && parts[1].Trim().ToLower() == "connected")
            {
                throw new EthernetException("Network detected");
            };
        }

        return false;
    }
}
