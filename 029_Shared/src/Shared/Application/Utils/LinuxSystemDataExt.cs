/*
 * Builds identity strings from LinuxSystemData hardware fields by joining them with | in a fixed
 * order. GetHashValue returns nine fields raw, and GetHash digests only the first six.
 */
using System.Text;
using Kim.Extension;
using Shared.Application.Contracts.Models;

namespace Shared.Application.Utils;

public static partial class LinuxSystemDataExt
{
    public static string GetHashValue(this LinuxSystemData data)
    {
        // Null fields add nothing but keep their separator, so all-null data gives eight bars. Any
        // change to field order or to the set of fields changes the output for the same machine.
        var sb = new StringBuilder();
        sb.Append(data.MachineID);
        sb.Append("|");
        sb.Append(data.ProductName);
        sb.Append("|");
        sb.Append(data.SystemUuid);
        sb.Append("|");
        sb.Append(data.MotherboardSerialNumber);
        sb.Append("|");
        sb.Append(data.ProcessorInfo);
        sb.Append("|");
        sb.Append(data.BiosInfo);
        sb.Append("|");
        sb.Append(data.CpuId);
        sb.Append("|");
        sb.Append(data.HddSerialNumber);
        sb.Append("|");
        sb.Append(data.FileSystemUuid);
        return sb.ToString();
    }

    /// <summary>
    /// Leaves out CpuId, HddSerialNumber and FileSystemUuid, so the digest stays the same when only
    /// those values change.
    /// </summary>
    public static string GetHash(this LinuxSystemData data)
    {
        var sb = new StringBuilder();
        sb.Append(data.MachineID);
        sb.Append("|");
        sb.Append(data.ProductName);
        sb.Append("|");
        sb.Append(data.SystemUuid);
        sb.Append("|");
        sb.Append(data.MotherboardSerialNumber);
        sb.Append("|");
        sb.Append(data.ProcessorInfo);
        sb.Append("|");
        sb.Append(data.BiosInfo);
        return sb.ToString().GetMd5Hash();
    }
}
