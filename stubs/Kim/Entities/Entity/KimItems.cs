// Replaces part of the outside Kim library: the decrypted KIM contents.
using Kim.Integrations.KimInterface;

namespace Kim.Entities.Entity;

/// <summary>A KIM with audio or attachments (voice, listening and computer exams).</summary>
public class VoiceKimItem
{
    public List<RegistrationNumberItem> RegistrationNumbers { get; set; } = new();
    public VoiceKimWav[] VoiceKimWav { get; set; } = [];
    public byte[] PdfKim { get; set; }
    /// <summary>The KIM's XML metadata (for voice KIMs the XML of VoiceKimMetaData).</summary>
    public byte[] Metadata { get; set; }
}

public class RegistrationNumberItem
{
    public string RegistrationNumber { get; set; }
    public string KimNumber { get; set; }
    public int Variant { get; set; }
}

/// <summary>A printed KIM variant: its pages and the blanks of each KIM number.</summary>
public class KimItem
{
    public byte[] Kim { get; set; }
    public KimMetaData MetaData { get; set; } = new();
}

public class KimMetaData
{
    public string VariantCode { get; set; }
    public byte[] CheckPage { get; set; }
    public byte[] BlankR { get; set; }
    public byte[] Blank1 { get; set; }
    public byte[] Blank2 { get; set; }
    public byte[] BlankDop { get; set; }
    public List<KimBlankNumbers> BlankNumbers { get; set; } = new();
}

public class KimBlankNumbers
{
    public string KimNumber { get; set; }
    public string BarcodeR { get; set; }
    public string BarcodeAB { get; set; }
    public string BarcodeC { get; set; }
    public string BarcodeC2 { get; set; }
}
