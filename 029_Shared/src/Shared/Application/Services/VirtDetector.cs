/*
 * Reports whether the process runs under virtualization by running systemd-detect-virt and reading
 * its output. The answer is false off Linux, when the tool cannot be started, or when it exits
 * with a nonzero code.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;

namespace Shared.Application.Services;

public class VirtDetector
{
    private readonly ILogger<VirtDetector> _logger;

    public VirtDetector(ILogger<VirtDetector> logger)
    {
        _logger = logger;
    }

    public async Task<bool> DetectAsync()
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            return false;

        var startInfo = new ProcessStartInfo
        {
            FileName = "systemd-detect-virt",
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };

        using var process = new Process { StartInfo = startInfo };
        try
        {
            // Win32Exception covers the case where the executable is not found, which is treated
            // as no virtualization.
            process.Start();
        }
        catch (Win32Exception ex)
        {
            _logger.LogDebug($"{nameof(VirtDetector)}.{nameof(DetectAsync)} could not start process: {ex.Message}.");
            return false;
        }
        // Output is read to the end before waiting for exit, so the child cannot block on a full
        // stdout pipe.
        var stdout = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        _logger.LogDebug($"{nameof(VirtDetector)}.{nameof(DetectAsync)} stdout: {stdout}, process exit code {process.ExitCode}.");
        if (process.ExitCode != 0)
            return false;
        // Example: output "kvm\n" trims to "kvm" and gives true, and "None" lowercases to "none"
        // and gives false.
        return stdout.Trim().ToLower() != "none";
    }
}
