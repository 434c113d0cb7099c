// Replaces part of the outside Kim library: reading embedded resources.
using System.Reflection;

namespace Kim.Extension;

public static class EmbadedResuorces
{
    /// <summary>
    /// The bytes of the assembly's manifest resource whose name ends with the given name (else the
    /// first that contains it); null when there is none.
    /// </summary>
    public static byte[] Get(string name, Assembly assembly)
    {
        var names = assembly.GetManifestResourceNames();
        var found = names.FirstOrDefault(n => n.EndsWith(name, StringComparison.OrdinalIgnoreCase))
                    ?? names.FirstOrDefault(n => n.Contains(name, StringComparison.OrdinalIgnoreCase));
        if (found == null) return null;
        using var stream = assembly.GetManifestResourceStream(found)!;
        using var ms = new MemoryStream();
        stream.CopyTo(ms);
        return ms.ToArray();
    }

    public static Task<byte[]> GetAsync(string name, Assembly assembly) => Task.FromResult(Get(name, assembly));
}
