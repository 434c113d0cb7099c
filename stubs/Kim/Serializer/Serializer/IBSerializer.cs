// Replaces part of the outside Kim library: the binary serializer of exchange files.
namespace Kim.Serializer.Serializer;

public interface IBSerializer
{
    byte[] Serialize<T>(T data);
    Task<byte[]> SerializeAsync<T>(T data);
    Task SerializeAsync<T>(T data, Stream stream);
    Task<T> DeserializeAsync<T>(byte[] data);
    Task<T> DeserializeAsync<T>(Stream stream);
}
