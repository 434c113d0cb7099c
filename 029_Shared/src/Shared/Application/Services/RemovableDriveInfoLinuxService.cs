using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

internal class RemovableDriveInfoLinuxService : IRemovableDriveInfoService
{
    /// <summary>
    /// Removable media are the drives that the desktop mounts under /media or /run/media; the mount
    /// folder carries the volume label.
    /// </summary>
    public List<RemovableDriveInfo> GetDrives()
    {
        return DriveInfo.GetDrives()
            .Where(d => d.IsReady && (d.Name.StartsWith("/media/") || d.Name.StartsWith("/run/media/")))
            .Select(d => new RemovableDriveInfo
            {
                Label = Path.GetFileName(d.Name.TrimEnd('/')),
                Path = d.Name,
                Size = d.TotalSize,
                FreeSize = d.AvailableFreeSpace,
            }).ToList();
    }
}
