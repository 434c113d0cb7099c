// Replaces part of the outside Kim library: the passwords of exported archives.
namespace Kim.Compress.ZipOptions;

public interface IZipOptions
{
    string RecognitionResultPassword { get; }
}
