// Replaces the outside library Data.Transfer.Enities: IDataPackageSerialiser, this replacement's own package file format.
using System.Text;
using System.Text.Json;

namespace Data.Transfer.Enities;

public interface IDataPackageSerialiser
{
    void Serialize(DataPackage package, Stream output);

    /// <summary>Reads the package's metadata only, without its data items.</summary>
    DataPackage ReadDataPackageMetadata(Stream input);
}

/// <summary>
/// File: "DTEP", the metadata as a length-prefixed UTF-8 JSON string, the item count (int32), then per
/// item its length-prefixed JSON header, the data length (int32) and the data bytes.
/// </summary>
public class DataPackageSerialiser : IDataPackageSerialiser
{
    private static readonly byte[] Magic = "DTEP"u8.ToArray();

    public void Serialize(DataPackage package, Stream output)
    {
        using var writer = new BinaryWriter(output, Encoding.UTF8, true);
        writer.Write(Magic);
        writer.Write(JsonSerializer.Serialize(package));
        writer.Write(package.DataPackageItem.Count);
        foreach (var item in package.DataPackageItem)
        {
            writer.Write(JsonSerializer.Serialize(item));
            writer.Write(item.Data.Length);
            writer.Write(item.Data);
        }
    }

    public DataPackage ReadDataPackageMetadata(Stream input)
    {
        using var reader = new BinaryReader(input, Encoding.UTF8, true);
        if (!reader.ReadBytes(Magic.Length).AsSpan().SequenceEqual(Magic))
            throw new InvalidDataException("Not a data package.");
        return JsonSerializer.Deserialize<DataPackage>(reader.ReadString());
    }
}
