// Replaces part of the outside Kim library: the inputs of a zip, and a zip file to read.
namespace Kim.Compress.Sources;

public interface IInputSource
{
    /// <summary>Entry names (relative paths) with their content.</summary>
    IEnumerable<(string Name, byte[] Data)> GetEntries();
}

/// <summary>The files under a directory, named relative to it.</summary>
public class DirectorySourceInput(string path) : IInputSource
{
    public IEnumerable<(string Name, byte[] Data)> GetEntries() =>
        Directory.GetFiles(path, "*", SearchOption.AllDirectories)
            .Select(f => (Path.GetRelativePath(path, f), File.ReadAllBytes(f)));
}

/// <summary>Each directory with its files, named under the directory's own name.</summary>
public class FullDirectorySourceInput(string[] paths) : IInputSource
{
    public IEnumerable<(string Name, byte[] Data)> GetEntries() =>
        paths.SelectMany(p => Directory.GetFiles(p, "*", SearchOption.AllDirectories)
            .Select(f => (Path.Combine(new DirectoryInfo(p).Name, Path.GetRelativePath(p, f)), File.ReadAllBytes(f))));
}

public class FilesSourceInput(string[] files) : IInputSource
{
    public IEnumerable<(string Name, byte[] Data)> GetEntries() =>
        files.Select(f => (Path.GetFileName(f), File.ReadAllBytes(f)));
}

public class DictionarySourceInput(Dictionary<string, byte[]> collection) : IInputSource
{
    public IEnumerable<(string Name, byte[] Data)> GetEntries() => collection.Select(i => (i.Key, i.Value));
}

public class MultiSourceInput(IInputSource[] sources) : IInputSource
{
    public IEnumerable<(string Name, byte[] Data)> GetEntries() => sources.SelectMany(s => s.GetEntries());
}

public class ZipFileSource(string fileName)
{
    public Stream Open() => File.OpenRead(fileName);
}
