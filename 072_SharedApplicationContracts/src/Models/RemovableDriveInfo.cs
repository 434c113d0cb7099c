/*
 * Describes one removable drive by path and label, with its total and free size as long values.
 */
namespace Shared.Application.Contracts.Models;

public class RemovableDriveInfo
{
    public string Path { get; set; }

    public string Label { get; set; }

    public long Size { get; set; }

    public long FreeSize { get; set; }
}
