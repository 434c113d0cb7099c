/*
 * Turns a WindowsSystemData into an identity string: seven fields joined by "|" in a fixed order.
 * GetHashValue returns the string as is, and GetHash passes it through GetMd5Hash.
 */
using System.Text;
using Kim.Extension;
using Shared.Application.Contracts.Models;

namespace Shared.Application.Utils;

public static partial class LinuxSystemDataExt
{
    /// <summary>
    /// A null field adds nothing, so its place shows as two pipes in a row, as in "a||c". Changing
    /// the field order or the separator changes every result.
    /// </summary>
    public static string GetHashValue(this WindowsSystemData data)
    {
        var sb = new StringBuilder();
        sb.Append(data.MachineGuid);
        sb.Append("|");
        sb.Append(data.ComputerSystemProductUUID);
        sb.Append("|");
        sb.Append(data.ProcessorId);
        sb.Append("|");
        sb.Append(data.BaseBoardSerialNumber);
        sb.Append("|");
        sb.Append(data.BiosSerialNumber);
        sb.Append("|");
        sb.Append(data.DiskDriveSerialNumber);
        sb.Append("|");
        sb.Append(data.LogicalDiskVolumeSerialNumber);
        return sb.ToString();
    }

    /// <summary>
    /// Builds the same string as GetHashValue, so GetHash equals GetMd5Hash of GetHashValue for the
    /// same data.
    /// </summary>
    public static string GetHash(this WindowsSystemData data)
    {
        var sb = new StringBuilder();
        sb.Append(data.MachineGuid);
        sb.Append("|");
        sb.Append(data.ComputerSystemProductUUID);
        sb.Append("|");
        sb.Append(data.ProcessorId);
        sb.Append("|");
        sb.Append(data.BaseBoardSerialNumber);
        sb.Append("|");
        sb.Append(data.BiosSerialNumber);
        sb.Append("|");
        sb.Append(data.DiskDriveSerialNumber);
        sb.Append("|");
        sb.Append(data.LogicalDiskVolumeSerialNumber);
        return sb.ToString().GetMd5Hash();
    }
}
