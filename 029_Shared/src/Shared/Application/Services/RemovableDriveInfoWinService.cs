/*
 * Lists ready removable drives, and puts the user's desktop folder first when the SaveOnDesktop
 * setting parses as true.
 */
using Microsoft.Extensions.Configuration;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

internal class RemovableDriveInfoWinService : IRemovableDriveInfoService
{
    private readonly IConfiguration _config;

    public RemovableDriveInfoWinService(IConfiguration config)
    {
        _config = config;
    }
    
    public List<RemovableDriveInfo> GetDrives()
    {
        // A missing or unparsable SaveOnDesktop value counts as false, so the desktop entry is
        // left out.
        if (!bool.TryParse(_config["SaveOnDesktop"], out var saveOnDesktop))
            saveOnDesktop = false;
        
        // IsReady filters out drives with no media, because reading their label or sizes would
        // throw.
        var drives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady).Select(d => new RemovableDriveInfo
        {
            Label = d.VolumeLabel, 
            Path = d.Name,
            Size = d.TotalSize,
            FreeSize = d.AvailableFreeSpace,
        }).ToList();
        
        if (saveOnDesktop)
        {
            // The desktop entry leaves Size and FreeSize at their defaults.
            drives.Insert(0, new RemovableDriveInfo
            {
                Label = "Desktop", 
                Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            });
        }

        return drives;
    }
}
