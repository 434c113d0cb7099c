// Replaces part of the outside Kim library: XML serialization.
using System.Text;
using System.Xml.Serialization;

namespace Kim.Serializer.Serializer;

public static class XSerializer
{
    public static string SerializeToStr<T>(T data)
    {
        using var writer = new StringWriter();
        new XmlSerializer(typeof(T)).Serialize(writer, data);
        return writer.ToString();
    }

    public static byte[] Serialize<T>(T data)
    {
        using var ms = new MemoryStream();
        new XmlSerializer(typeof(T)).Serialize(ms, data);
        return ms.ToArray();
    }

    public static T Deserialize<T>(byte[] data)
    {
        using var ms = new MemoryStream(data);
        return (T)new XmlSerializer(typeof(T)).Deserialize(ms);
    }

    public static T DeserializeFromStr<T>(string data)
    {
        using var reader = new StringReader(data);
        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
    }
}
