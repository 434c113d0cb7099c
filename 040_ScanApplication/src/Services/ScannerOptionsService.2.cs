/*
 * Serves scanner option sets to the application layer. It either asks the scanimage tool for a
 * device's full option list, or reads, saves and removes stored option sets through the domain
 * options service, which also supplies default options. Stored sets are found by the name the
 * domain service derives from vendor and model.
 */
using Microsoft.Extensions.Logging;

using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;

using System.Diagnostics;

namespace Scan.Application.Services;

internal class ScannerOptionsService : IScannerOptionsService
{
    private readonly Domain.Shared.Contracts.IScannerOptionsService _service;
    private readonly ILogger<ScannerOptionsService> _logger;

    public ScannerOptionsService(Domain.Shared.Contracts.IScannerOptionsService service, ILogger<ScannerOptionsService> logger)
    {
        _service = service;
        _logger = logger;
    }

    public async Task<ScannerOptions> GetScannerOptionListAsync(string deviceName)
    {
        // This quoted string is only logged; the process gets the device name as its own
        // ArgumentList entry, so these quotes are not part of what runs.
        var escapedArgs = $"scanimage -A -d '{deviceName}'";
        _logger.LogInformation("Get scanner options command: " + escapedArgs);

        var processStartInfo = new ProcessStartInfo
        {
            FileName = "scanimage",
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        processStartInfo.ArgumentList.Add("-A");
        processStartInfo.ArgumentList.Add("-d");
        // A null device name is passed on as an empty argument.
        processStartInfo.ArgumentList.Add(deviceName ?? string.Empty);

        using var process = new Process();
        process.StartInfo = processStartInfo;
        process.Start();

        // Standard output is read to the end before waiting for exit, so the tool cannot stall on
        // a full output pipe. The exit code is not checked, and the raw text goes into OptionsJson
        // as it is.
        var result = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();

        _logger.LogInformation(result);
        return new ScannerOptions { OptionsJson = result };
    }

    public async Task<ScannerOptions?> GetScannerOptionsAsync(string vendor, string model)
    {
        var jsonOptions = await _service.GetScannerOptionsAsync(vendor, model);
        var defaultJsonOptions = await _service.GetDefaultScannerOptionsAsync(vendor, model);

        // The ?? operators skip only null, so stored user options of "" give IsUserOptions false
        // with OptionsJson "", even when defaults exist. Null user options fall back to the
        // defaults, then to "".
        return new ScannerOptions
        {
            IsUserOptions = !string.IsNullOrEmpty(jsonOptions),
            OptionsJson = jsonOptions ?? defaultJsonOptions ?? string.Empty
        };
    }

    public async Task<ScannerOptions?> GetDefaultScannerOptionsAsync(string vendor, string model)
    {
        var defaultJsonOptions = await _service.GetDefaultScannerOptionsAsync(vendor, model);
        // Unlike GetScannerOptionsAsync, this returns null when no non-empty defaults exist.
        return !string.IsNullOrEmpty(defaultJsonOptions) ? new ScannerOptions { OptionsJson = defaultJsonOptions } : null;
    }

    public async Task<ScannerOptions?> GetUserScannerOptionsAsync(string vendor, string model)
    {
        var jsonOptions = await _service.GetScannerOptionsAsync(vendor, model);

        return !string.IsNullOrEmpty(jsonOptions) ? new ScannerOptions { OptionsJson = jsonOptions, IsUserOptions = true } : null;
    }

    public async Task SaveUserScannerOptionsAsync(ScannerOptionsInput input)
    {
        var optionName = _service.GetScannerOptionsName(input.Vendor, input.Model);
        var model = new Domain.Shared.Models.ScannerOptions
        {
            Name = optionName,
                Options = input.Options?.ToDictionary(i => i.Key.Trim(), i => i.Value.Trim()) ?? new Dictionary<string, string>()
        };

        await _service.SaveScannerOptionsAsync(model);
    }

    public void RemoveUserScannerOptions(string vendor, string model)
    {
        // The name is derived the same way as in SaveUserScannerOptionsAsync, so both calls
        // address the same stored entry.
        var optionName = _service.GetScannerOptionsName(vendor, model);
        _service.RemoveScannerOptions(optionName);
    }
}
