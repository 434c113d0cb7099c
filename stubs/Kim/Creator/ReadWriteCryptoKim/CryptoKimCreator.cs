// Replaces part of the outside Kim library: the encrypted KIM file with its open header.
using System.Text.Json;

namespace Kim.Creator.ReadWriteCryptoKim;

public class CryptoKim
{
    public KimHeader KimHeader { get; set; } = new();
    /// <summary>The KIM (KimCreator's bytes) encrypted with ICryptoService.Encrypt(data, true, key).</summary>
    public byte[] EncryptedKim { get; set; }
}

public class KimHeader
{
    public List<KimNumberItem> KimNumbers { get; set; } = new();
}

public class KimNumberItem
{
    public int Order { get; set; }
    public string KimNumber { get; set; }
}

public interface ICryptoKimCreator
{
    CryptoKim ReadCryptoKim(byte[] data);
}

/// <summary>The replacement's own format: header JSON length (4 bytes), header JSON, encrypted KIM.</summary>
public class CryptoKimCreator : ICryptoKimCreator
{
    public CryptoKim ReadCryptoKim(byte[] data)
    {
        var length = BitConverter.ToInt32(data, 0);
        return new CryptoKim
        {
            KimHeader = JsonSerializer.Deserialize<KimHeader>(data.AsSpan(4, length)),
            EncryptedKim = data[(4 + length)..]
        };
    }

    public byte[] WriteCryptoKim(CryptoKim kim)
    {
        var header = JsonSerializer.SerializeToUtf8Bytes(kim.KimHeader);
        return BitConverter.GetBytes(header.Length).Concat(header).Concat(kim.EncryptedKim).ToArray();
    }
}
