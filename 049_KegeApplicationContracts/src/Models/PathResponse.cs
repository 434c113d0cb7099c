/*
 * Wraps one optional path, returned by the working-directory methods of IWorkingDirectoryService.
 */
namespace Kege.Application.Contracts.Models;

/// <inheritdoc />
public class PathResponse
{
    public string? Path { get; set; }
}
