/*
 * Runs the scanimage command-line tool as a child process to list devices, scan one page into
 * memory, or scan a batch of pages into a folder. Both scan methods build their arguments through
 * CreateProcessStartInfo and BuildArgs. They also share a static semaphore, so only one scan runs
 * at a time across all instances. A non-zero exit code becomes a user-facing exception by passing
 * stderr to ThrowUiError. Device listing has scanimage print one JSON object per line, and each
 * line is deserialized into a Scanner.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using Infrastructure.Scanning.Sane.Extensions;
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;

namespace Infrastructure.Scanning.Sane.Services;

internal class SaneScannerService(ILogger<SaneScannerService> logger)
	: IScannerService
{
	/// <summary>
	/// Static with a count of one, so it is shared by every instance; a second scan waits until the
	/// first releases it in its finally block.
	/// </summary>
	private static readonly SemaphoreSlim _scanLock = new(1, 1);

    public async Task<List<Scanner>> ListDevicesAsync()
    {
        var externalProcess = new ProcessStartInfo
        {
            FileName = "scanimage",
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };
        // Asks scanimage to print each device as a one-line JSON object; the index placeholder is
        // unquoted, so it is written as a JSON number.
        externalProcess.ArgumentList.Add("--formatted-device-list={\"name\":\"%d\",\"vendor\":\"%v\",\"model\":\"%m\",\"type\":\"%t\",\"index\":%i}%n");

        using var process = new Process { StartInfo = externalProcess };

        process.Start();

		var output = await process.StandardOutput.ReadToEndAsync();
        var error = await process.StandardError.ReadToEndAsync();

        await process.WaitForExitAsync();

		logger.LogDebug("scanimage stdout:\n" + output);
		if (!string.IsNullOrWhiteSpace(error))
		{
			logger.LogDebug("scanimage stderr:\n" + error);
		}

		// Blank output yields an empty list rather than an error; the exit code is not checked in
		// this method.
		if (string.IsNullOrWhiteSpace(output))
		{
            return [];
		}
        List<Scanner> result = [];
        var lines = output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (var line in lines) {
            try
            {
				// Only lines that form a whole brace-enclosed object are deserialized; any other
				// line is skipped.
				if (!line.StartsWith('{') || !line.EndsWith('}')) {
					continue;
                }
                var scanner = JsonSerializer.Deserialize<Scanner>(line);
                if (scanner is null)
                {
                    continue;
                }
                result.Add(scanner);
            }
            catch (Exception ex)
            {
                // A malformed line is logged and skipped, so one bad entry does not lose the rest
                // of the list.
                logger.LogError($"Failed to parse line: {line}");
                logger.LogError(ex.ToString());
            }
        }
        logger.LogDebug($"Список найденых сканеров: {JsonSerializer.Serialize(result)}");
        return result;
    }

    public async Task ScanBatchAsync(
        string deviceName,
        string format,
        string outputFolder,
        Dictionary<string, string>? options = null)
    {
        if (string.IsNullOrWhiteSpace(outputFolder))
        {
            throw new ArgumentException("Output folder is required");
        }

        // The folder is created before the lock is taken; CreateDirectory does nothing if the
        // folder already exists.
        Directory.CreateDirectory(outputFolder);

        await _scanLock.WaitAsync();

        try
        {
            var startInfo = CreateProcessStartInfo(deviceName, format, options, outputFolder);

            using var process = new Process { StartInfo = startInfo };
            process.Start();
            // Only stderr is read here, because in batch mode scanimage writes the pages to files
            // under outputFolder.
            var error = await process.StandardError.ReadToEndAsync();

            await process.WaitForExitAsync();

            if (process.ExitCode != 0)
            {
                logger.LogError($"scanimage batch failed with code {process.ExitCode}");
                if (!string.IsNullOrWhiteSpace(error))
                {
                    logger.LogError("scanimage stderr: " + error);
                }
                // Always throws ArgumentException or InvalidOperationException, and the matching
                // catch blocks below log the exception and rethrow it unchanged.
                error.ThrowUiError();
            }
        }
        catch (ArgumentException ex)
        {
            logger.LogError(ex, "ScanBatchAsync");
            throw;
        }
        catch (InvalidOperationException ex)
        {
            logger.LogError(ex, "ScanBatchAsync");
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure, such as the process failing to start, is logged and its message
            // is run through the parser. The parser gives the generic message unless the text
            // matches one of the scanimage patterns.
            logger.LogError(ex, "ScanBatchAsync");
            ex.Message.ThrowUiError();
        }
        finally
        {
            _scanLock.Release();
        }
    }

    public async Task<byte[]> ScanSingleAsync(
        string deviceName,
        string format,
        Dictionary<string, string>? options = null,
        CancellationToken cancellationToken = default)
    {

        // The wait for the lock can be cancelled; the wait sits outside the try, so in that case
        // nothing is released.
        await _scanLock.WaitAsync(cancellationToken);
        Process? process = null;

        try
        {
			var startInfo = CreateProcessStartInfo(deviceName, format, options);

			process = new Process { StartInfo = startInfo };
            process.Start();

			using var outputStream = new MemoryStream();
			// Cancelling kills scanimage, which closes its pipes, so the copy, the stderr read and
			// the exit wait below can all finish.
			using var cancellationRegistration = cancellationToken.Register(() => KillProcess(process));

			// Stdout is copied as raw image bytes while stderr is read at the same time, so
			// neither pipe fills up and blocks scanimage.
			var copyTask = process.StandardOutput.BaseStream.CopyToAsync(outputStream);
			var errorTask = process.StandardError.ReadToEndAsync();

			await Task.WhenAll(copyTask, errorTask, process.WaitForExitAsync());

			var error = await errorTask;
			// Checked before the exit code, so a cancelled scan throws OperationCanceledException
			// here instead of reaching the exit-code branch.
			if (cancellationToken.IsCancellationRequested)
			{
				throw new OperationCanceledException(cancellationToken);
			}
			if (process.ExitCode != 0)
			{
				logger.LogError("scanimage failed with code {ExitCode}", process.ExitCode);
				if (!string.IsNullOrWhiteSpace(error))
				{
					logger.LogError("scanimage stderr: {Error}", error);
				}
				error.ThrowUiError();
			}
			// A zero exit code with no bytes gives an empty array rather than an exception.
			if (outputStream.Length == 0)
			{
				logger.LogWarning("scanimage returned empty result");
				return [];
			}

			return outputStream.ToArray();
		}
        catch (Exception ex) when (ex is ArgumentException or InvalidOperationException)
        {
            logger.LogError(ex, "ScanBatchAsync");
            throw;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "ScanBatchAsync");
            ex.Message.ThrowUiError();
            // Not reached, because ThrowUiError always throws.
            throw;
        }
        finally
        {
            // Kills the process if it is still running, for example after an exception while
            // reading, and disposes it before the lock is released.
            if (process is not null)
            {
                KillProcess(process);
                process.Dispose();
            }
            _scanLock.Release();
        }
    }

    /// <summary>
    /// Kills scanimage together with its whole process tree if it has not yet exited.
    /// InvalidOperationException, raised when no running process is associated, is ignored; a
    /// failed kill is only logged.
    /// </summary>
    private void KillProcess(Process process)
    {
        try
        {
            if (!process.HasExited)
            {
                logger.LogWarning("Killing scanimage process. PID: {ProcessId}", process.Id);
                process.Kill(true);
            }
        }
        catch (InvalidOperationException)
        {
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            logger.LogWarning(ex, "Failed to kill scanimage process. PID: {ProcessId}", process.Id);
        }
    }

    /// <summary>
    /// Passing batchPath switches scanimage into batch mode. Arguments go through ArgumentList, so
    /// each one reaches scanimage as a separate argument without shell parsing.
    /// </summary>
    private ProcessStartInfo CreateProcessStartInfo(string deviceName, string format, Dictionary<string, string>? options, string? batchPath = null)
    {
		var args = BuildArgs(deviceName, format, options, batchPath);
		var processStartInfo = new ProcessStartInfo
        {
            FileName = "/usr/bin/scanimage",
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };
        args.ForEach(processStartInfo.ArgumentList.Add);

        logger.LogDebug($"call scanimage with args: {string.Join(" ", processStartInfo.ArgumentList)}");
        return processStartInfo;
    }

    /// <summary>
    /// Requires a device name and defaults the format to png. Example: device "dev", format "",
    /// batchPath "/out", and options {"--resolution":"300", "-x":"210", "mode":"Color", "y":""}.
    /// These give --device-name=dev, --format=png, --batch=/out/scan%d.png, --resolution=300, -x,
    /// 210, --mode=Color; the empty "y" value is dropped.
    /// </summary>
    private List<string> BuildArgs(string deviceName, string format, Dictionary<string, string>? options, string? batchPath = null)
    {
        if (string.IsNullOrEmpty(deviceName))
		{
			throw new InvalidOperationException("SaneScannerService.BuildArgs error: deviceName is required.");
		}

        if (string.IsNullOrEmpty(format))
		{
			format = "png";
		}

		List<string> args =
		[
			$"--device-name={deviceName}",
			$"--format={format}"
		];

		if (!string.IsNullOrEmpty(batchPath))
        {
			// The %d in the file pattern is left for scanimage to fill with each page's number.
			args.Add($"--batch={Path.Combine(batchPath, $"scan%d.{format}")}");
		}

		if (options != null)
		{
			foreach (var kvp in options)
			{
				var key = kvp.Key;
				var value = kvp.Value;
				if (string.IsNullOrEmpty(value))
				{
					continue;
				}

				// Long options stay joined to their value, short options take their value as the
				// next argument, and bare names get a "--" prefix.
				if (key.StartsWith("--"))
				{
					args.Add($"{key}={QuoteArgumentValue(value)}");
				}
				else if (key.StartsWith("-"))
				{
					args.Add(key);
					args.Add(QuoteArgumentValue(value));
				}
				else
				{
					args.Add($"--{key}={QuoteArgumentValue(value)}");
				}
			}
		}
		return args;
	}

	// Для списка аргументов не нужно кавычить значения, т.к. оно уже передается как отдельный аргумент и не требует экранирования
	private string QuoteArgumentValue(string value)
    {
		return value ?? string.Empty;
	}
}
