// Replaces part of the outside Kim library: one extracted zip entry.
namespace Kim.Compress.Items;

public class DecompressItem
{
    public string Name { get; set; }
    public byte[] File { get; set; }
}
