// Replaces part of the outside Kim library: the archive passwords of the Ege version.
namespace Kim.Compress.ZipOptions.Ege;

public class ZipOptionsEge : IZipOptions
{
    public string RecognitionResultPassword => "Ege-RecognitionResult";
}
