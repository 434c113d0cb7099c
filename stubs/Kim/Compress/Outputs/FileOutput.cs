// Replaces part of the outside Kim library: where a zip is written.
namespace Kim.Compress.Outputs;

public interface IOutput
{
    Stream Open();
}

public class FileOutput(string fileName) : IOutput
{
    public Stream Open() => File.Create(fileName);
}
