/*
 * Reads, saves and removes scanner option sets by vendor and model, delegating storage to a domain
 * service. It can also list a device's options by running the scanimage command. When both
 * user-saved and default option sets exist, user options take precedence over defaults. Save and
 * remove use the same name derived from vendor and model, so they address the same stored entry.
 */
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Services;
using System.Diagnostics;

namespace Scan.Application.Services
{
    internal class ScannerOptionsService : IScannerOptionsService
    {
        private readonly global::Scan.Domain.Shared.Contracts.IScannerOptionsService _service;
        private readonly ILogger<ScannerOptionsService> _logger;

        public ScannerOptionsService(global::Scan.Domain.Shared.Contracts.IScannerOptionsService service, ILogger<ScannerOptionsService> logger)
        {
            _service = service;
            _logger = logger;
        }

        public async Task<Contracts.Models.ScannerOptions> GetScannerOptionListAsync(string deviceName)
        {
            // This string is only logged; the process gets its arguments through ArgumentList, so
            // the device name reaches scanimage as one argument with no shell parsing.
            var commandText = $"scanimage -A -d '{deviceName}'";
            _logger.LogInformation("Get scanner options command: " + commandText);

            var startInfo = new ProcessStartInfo
            {
                FileName = "scanimage",
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            startInfo.ArgumentList.Add("-A");
            startInfo.ArgumentList.Add("-d");
            // A null device name is passed as an empty argument rather than left out.
            startInfo.ArgumentList.Add(deviceName ?? string.Empty);

            using (var process = new Process() { StartInfo = startInfo })
            {
                process.Start();
                // Standard output is read to the end before waiting for exit, so a full output
                // pipe cannot stall the process. The raw text is returned as is in OptionsJson.
                var result = await process.StandardOutput.ReadToEndAsync();
                await process.WaitForExitAsync();
                _logger.LogInformation(result);
                return new Contracts.Models.ScannerOptions { OptionsJson = result };
            }
        }

        public async Task<Contracts.Models.ScannerOptions?> GetScannerOptionsAsync(string vendor, string model)
        {
            // Both lookups always run. User options win; otherwise the defaults are used,
            // otherwise an empty string. An empty but non-null user string is kept as is, because
            // ?? only skips null, and IsUserOptions is then false. The method never returns null.
            var jsonOptions = await _service.GetScannerOptionsAsync(vendor, model);
            var defaultJson = await _service.GetDefaultScannerOptionsAsync(vendor, model);

            return new Contracts.Models.ScannerOptions
            {
                IsUserOptions = !string.IsNullOrEmpty(jsonOptions),
                OptionsJson = jsonOptions ?? defaultJson ?? string.Empty,
            };
        }

        public async Task<Contracts.Models.ScannerOptions?> GetDefaultScannerOptionsAsync(string vendor, string model)
        {
            var json = await _service.GetDefaultScannerOptionsAsync(vendor, model);
            // Null and empty results are both treated as "no defaults" and give null.
            if (!string.IsNullOrEmpty(json))
            {
                return new Contracts.Models.ScannerOptions { OptionsJson = json };
            }
            return null;
        }

        public async Task<Contracts.Models.ScannerOptions?> GetUserScannerOptionsAsync(string vendor, string model)
        {
            var json = await _service.GetScannerOptionsAsync(vendor, model);
            if (!string.IsNullOrEmpty(json))
            {
                return new Contracts.Models.ScannerOptions { OptionsJson = json, IsUserOptions = true };
            }
            return null;
        }
        /// <summary>
        /// Сохранение пользовательских настроек
        /// </summary>
        public async Task SaveUserScannerOptionsAsync(Contracts.Models.ScannerOptionsInput input)
        {
            var scannerOptionsName = _service.GetScannerOptionsName(input.Vendor, input.Model);
            var options = new global::Scan.Domain.Shared.Models.ScannerOptions
            {
                Name = scannerOptionsName,
                Options = input.Options?.ToDictionary(i => i.Key.Trim(), i => i.Value.Trim()) ?? new Dictionary<string, string>()
            };

            await _service.SaveScannerOptionsAsync(options);
        }
        /// <summary>
        /// Удаление пользовательских настроек
        /// </summary>
        public void RemoveUserScannerOptions(string vendor, string model)
        {
            var scannerOptionsName = _service.GetScannerOptionsName(vendor, model);
            _service.RemoveScannerOptions(scannerOptionsName);
        }
    }
}
