/*
 * Runs an executable with command text and returns a string; logcommand defaults to true.
 */
namespace Shared.Application.Contracts.Services
{
    public interface ICommandExecutor
    {
        string ExecuteCommand(string executableFilePath, string commandText, bool logcommand = true);
    }
}
