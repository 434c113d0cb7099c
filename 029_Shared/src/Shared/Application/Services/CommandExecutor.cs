/*
 * Runs an external executable with an argument string, captures its standard output and logs
 * success or failure from the exit code; no exception escapes to the caller.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

public class CommandExecutor : ICommandExecutor
{
    private readonly ILogger<CommandExecutor> _logger;

    public CommandExecutor(ILogger<CommandExecutor> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Returns the captured output with null characters turned into spaces. If an exception occurs,
    /// it returns the empty string unless output was already read. When logcommand is false, log
    /// lines show a generic word instead of the command text.
    /// </summary>
    public string ExecuteCommand(string executableFilePath, string commandText, bool logcommand = true)
    {
        var result = string.Empty;
        try
        {
            using var processInfo = new Process();
            processInfo.StartInfo = new ProcessStartInfo();
            processInfo.StartInfo.FileName = executableFilePath;
            processInfo.StartInfo.UseShellExecute = false;

            processInfo.StartInfo.Arguments = commandText;
            processInfo.StartInfo.CreateNoWindow = true;
            processInfo.StartInfo.RedirectStandardOutput = true;
            processInfo.Start();
            // Output is read to the end before WaitForExit, so the child process cannot stall on a
            // full output pipe while this side waits; standard error is not redirected or
            // captured.
            result = processInfo.StandardOutput.ReadToEnd();
            result = result.Replace('\0', ' ');
            processInfo.WaitForExit();
            if (processInfo.ExitCode != 0)
            {
                _logger.LogError(
                    $"Выполнение {(logcommand ? commandText : "команды")}{Environment.NewLine}завершилось ошибкой.{Environment.NewLine}{result}");
            }
            else
            {
                _logger.LogInformation(
                    $"Выполнение {(logcommand ? commandText : "команды")}{Environment.NewLine}завершилось успешно.");
            }
        }
        catch (Exception Err)
        {
            _logger.LogError(
                $"При выполнении{(logcommand ? commandText : "команды")}{Environment.NewLine}возникло исключение:{Environment.NewLine}{Err.Message}{Environment.NewLine}{Err.StackTrace}");
        }

        return result;
    }
}
