// Replaces part of the outside Kim library: reading and writing decrypted KIMs.
using System.Text.Json;
using Kim.Entities.Entity;
using Kim.Serializer.Serializer;

namespace Kim.Creator;

public interface IKimCreator
{
    VoiceKimItem ReadKim(byte[] data);
    KimItem ReadOge20Kim(byte[] data);
}

/// <summary>A decrypted KIM is the replacement's own format: the JSON of the item.</summary>
public class KimCreator : IKimCreator
{
    public VoiceKimItem ReadKim(byte[] data) => JsonSerializer.Deserialize<VoiceKimItem>(data);

    public KimItem ReadOge20Kim(byte[] data) => JsonSerializer.Deserialize<KimItem>(data);

    public byte[] WriteKim(VoiceKimItem kim) => JsonSerializer.SerializeToUtf8Bytes(kim);

    public byte[] WriteOge20Kim(KimItem kim) => JsonSerializer.SerializeToUtf8Bytes(kim);
}

/// <summary>Reads a voice KIM's XML metadata.</summary>
public class MetaDataService
{
    private MetaDataService(VoiceKimMetaData data) => Data = data;

    public VoiceKimMetaData Data { get; }

    public static MetaDataService Instance(byte[] xml) => new(XSerializer.Deserialize<VoiceKimMetaData>(xml));
}
