/*
 * Reads and stores scanner option presets as JSON. Default presets come from a known-scanners file
 * shipped under the application's Resources folder, kept only for entries whose Os matches the
 * configured OS version and picked by keyword-matching the entry name against "vendor model". User
 * presets live as one file per scanner in an application-data folder. Their file name is the
 * normalized vendor and model from GetScannerOptionsName, so a saved preset is found again only if
 * its Name equals that normalized string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Models;
using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;
using Shared.Domain.Services;

namespace Scan.Domain.Services;

internal class ScannerOptionsService : IScannerOptionsService
{
    private readonly IFileSaver _fileSaver;
    private readonly string _userSettingsFolder;
    private readonly IMatcher<string> _keywordMatcher;
    private readonly string _os;
    public ScannerOptionsService(IConfigurationService configurationService, IFileSaver fileSaver,
        IMatcher<string> keywordMatcher)
    {
        _os = configurationService.GetOsVersion();
        _fileSaver = fileSaver;
        _keywordMatcher = keywordMatcher;
        // The folder is under the user's roaming application data, in a subfolder named after the
        // application, then "Scanners".
        _userSettingsFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            configurationService.AppName, "Scanners");
    }

    public async Task<string> GetDefaultScannerOptionsAsync(string vendor, string model)
    {
        var knownScannerOptions =
            await ReadScannerOptionsAsync(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "known-scanners.json"));
        if (!knownScannerOptions.Any())
        {
            return null;
        }
        
        // The first known entry that matches wins, so the order of the file decides between
        // overlapping names.
        var scanner = knownScannerOptions.FirstOrDefault(s => _keywordMatcher.IsMatch(s.Name, $"{vendor} {model}"));
        // Only the inner Options are serialized, not the name around them.
        return scanner == null ? null : JsonSerializer.Serialize(scanner.Options);
    }
    
    public async Task<string> GetScannerOptionsAsync(string vendor, string model)
    {
        var scannerOptionsPath = Path.Combine(_userSettingsFolder, GetScannerOptionsName(vendor, model) + ".json");
        if (!File.Exists(scannerOptionsPath))
        {
            return null;
        }

        var json = await File.ReadAllTextAsync(scannerOptionsPath);
        var scannner = JsonSerializer.Deserialize<ScannerOptions>(json);

        // As with defaults, the caller gets only the Options part of the stored preset.
        return scannner != null ? (string)JsonSerializer.Serialize(scannner.Options) : null;
    }

    public async Task SaveScannerOptionsAsync(ScannerOptions options)
    {
        var json = options.ToJson();
        if (!Directory.Exists(_userSettingsFolder))
        {
            Directory.CreateDirectory(_userSettingsFolder);
        }

        // The file is named by options.Name as given, without normalizing it.
        var path = Path.Combine(_userSettingsFolder, options.Name + ".json");
        _fileSaver.Save(path, json.ToBytes());
    }

    public void RemoveScannerOptions(string scannerOptionsName)
    {
        // Removing a preset that does not exist does nothing.
        var path = Path.Combine(_userSettingsFolder, scannerOptionsName + ".json");
        if (!File.Exists(path))
        {
            return;
        }

        File.Delete(path);
    }

    public string GetScannerOptionsName(string vendor, string model)
    {
        var name = $"{vendor} {model}";

        // Vendor and model are joined with a space and trimmed, so an empty model leaves just the
        // vendor before normalizing.
        return _keywordMatcher.NormalizeString(name.Trim());
    }
    
    /// <summary>
    /// A missing file or a file that deserializes to null gives an empty list. Otherwise the
    /// options of every container for this OS are flattened into one list.
    /// </summary>
    private async Task<List<ScannerOptions>> ReadScannerOptionsAsync(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return [];
        }
        
        var json = await File.ReadAllTextAsync(filePath);
        var options = JsonSerializer.Deserialize<List<OptionsContainer>>(json);
        
        return options?
            .Where(o => o.Os == _os)
            .SelectMany(o => o.Options)
            .ToList()
            ?? [];
    }
}
