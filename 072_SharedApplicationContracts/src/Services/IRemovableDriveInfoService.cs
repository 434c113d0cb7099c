/*
 * Lists removable drives, each described by path, label and sizes.
 */
using Shared.Application.Contracts.Models;
using System.Collections.Generic;

namespace Shared.Application.Contracts.Services;

public interface IRemovableDriveInfoService
{
    public List<RemovableDriveInfo> GetDrives();
}
