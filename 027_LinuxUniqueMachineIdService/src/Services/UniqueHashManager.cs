/*
 * Gathers hardware and OS facts into a LinuxSystemData and hashes them for the hash endpoint.
 * Files under /etc, /proc and /sys are read directly, while findmnt and lsblk output comes through
 * the injected ICommandExecutor. A file that cannot be read, or a command whose output is empty,
 * becomes null instead of aborting the whole read.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using File = System.IO.File;
using Shared.Application.Services;
using Shared.Application.Utils;

namespace LinuxUniqueMachineIdService.Services
{
    /// <summary>
    /// Reads this computer's data where Linux keeps it (/etc, /proc, /sys, findmnt and lsblk). What this
    /// user may not read (some of /sys/class/dmi/id is root's) stays null.
    /// </summary>
    public class UniqueHashManager : IUniqueHashManager
    {
        private readonly LinuxVersion _version;
        private readonly ICommandExecutor _executor;

        public UniqueHashManager(LinuxVersion version, ICommandExecutor executor)
        {
            _version = version;
            _executor = executor;
        }

        /// <summary>
        /// Only Linux data is served here; the Windows variant of the interface always throws.
        /// </summary>
        public string GetWindowsHash(out WindowsSystemData data) => throw new PlatformNotSupportedException();

        public ComputerUniqueHash GetLinuxHash()
        {
            // The hash and its value come from LinuxSystemData's own methods, applied to a fresh
            // read.
            var data = GetLinuxSystemData();
            return new ComputerUniqueHash { Hash = data.GetHash(), Value = data.GetHashValue() };
        }

        public LinuxSystemData GetLinuxSystemData()
        {
            var cpu = Fields("/proc/cpuinfo");
            var mem = Fields("/proc/meminfo");
            // Reads the modes file of each /sys/class/drm entry and keeps the first whose text
            // starts with WxH, e.g. "1920x1080" gives Size(1920, 1080). A missing modes file reads
            // as null, becomes "" and fails the match.
            var mode = (Directory.Exists("/sys/class/drm") ? Directory.GetDirectories("/sys/class/drm") : []).Select(d => Read(Path.Combine(d, "modes")))
                .Select(m => Regex.Match(m ?? "", @"^(\d+)x(\d+)")).FirstOrDefault(m => m.Success);
            // BiosInfo becomes "" rather than null when all three BIOS files are unreadable.
            // CpuMHz drops its fraction, e.g. 3600.012 gives 3600. CpuId looks like "vendor
            // 6-158-10" from the cpuinfo fields.
            return new LinuxSystemData
            {
                MachineID = Read("/etc/machine-id"),
                ProductName = Environment.MachineName,
                SystemUuid = Read("/sys/class/dmi/id/product_uuid"),
                FileSystemUuid = Run("findmnt", "-no UUID /"),
                HddSerialNumber = Run("/bin/bash", "-c \"lsblk -sno SERIAL $(findmnt -no SOURCE /)\""),
                MotherboardSerialNumber = Read("/sys/class/dmi/id/board_serial"),
                SystemDrivesInfo = Run("lsblk", "-o NAME,SIZE,TYPE,FSTYPE,MOUNTPOINT"),
                ScreenResolution = mode == null ? null : new Size(int.Parse(mode.Groups[1].Value), int.Parse(mode.Groups[2].Value)),
                MemTotal = Gigabytes(mem.GetValueOrDefault("MemTotal")),
                MemFree = Gigabytes(mem.GetValueOrDefault("MemAvailable")),
                ProcessorInfo = cpu.GetValueOrDefault("model name"),
                CpuMHz = cpu.TryGetValue("cpu MHz", out var mhz) ? (long)double.Parse(mhz, System.Globalization.CultureInfo.InvariantCulture) : null,
                Cores = Environment.ProcessorCount,
                BiosInfo = $"{Read("/sys/class/dmi/id/bios_vendor")} {Read("/sys/class/dmi/id/bios_version")} {Read("/sys/class/dmi/id/bios_date")}".Trim(),
                OsName = _version.Name,
                OsVersion = _version.Version,
                Architecture = RuntimeInformation.OSArchitecture.ToString(),
                CpuId = cpu.ContainsKey("vendor_id")
                    ? $"{cpu["vendor_id"]} {cpu.GetValueOrDefault("cpu family")}-{cpu.GetValueOrDefault("model")}-{cpu.GetValueOrDefault("stepping")}"
                    : null
            };
        }

        /// <summary>
        /// Returns trimmed text, or null on IO or permission errors; any other exception
        /// propagates.
        /// </summary>
        private static string Read(string file)
        {
            try
            {
                return File.ReadAllText(file).Trim();
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// "key : value" lines; the first of each key counts (one per processor in cpuinfo).
        /// </summary>
        private static Dictionary<string, string> Fields(string file) =>
            (Read(file) ?? "").Split('\n').Select(l => l.Split(':', 2)).Where(f => f.Length == 2)
                .GroupBy(f => f[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());

        /// <summary>
        /// Output that is empty or whitespace after trimming is returned as null.
        /// </summary>
        private string Run(string file, string arguments)
        {
            var output = _executor.ExecuteCommand(file, arguments).Trim();
            return output.Length == 0 ? null : output;
        }

        /// <summary>
        /// The first token of a meminfo value is in kB, e.g. "16318480 kB" gives 16318480 / 1024 /
        /// 1024, which rounds to 15.56.
        /// </summary>
        private static double? Gigabytes(string kilobytes) =>
            kilobytes == null ? null : Math.Round(double.Parse(kilobytes.Split(' ')[0]) / 1024 / 1024, 2);
    }
}
