namespace Shared.Application.Services;

/// <summary>
/// The name and version of this Linux, as /etc/os-release gives them (NAME, VERSION_ID).
/// </summary>
public class LinuxVersion
{
    public LinuxVersion()
    {
        var fields = File.Exists("/etc/os-release")
            ? File.ReadAllLines("/etc/os-release").Select(l => l.Split('=', 2)).Where(f => f.Length == 2)
                .ToDictionary(f => f[0], f => f[1].Trim('"'))
            : new Dictionary<string, string>();
        Name = fields.GetValueOrDefault("NAME");
        Version = fields.GetValueOrDefault("VERSION_ID");
    }

    public string Name { get; }

    public string Version { get; }

    public override string ToString() => $"{Name} {Version}".Trim();
}
