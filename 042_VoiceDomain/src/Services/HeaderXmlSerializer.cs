/*
 * Serializes a header object to indented XML text without an XML declaration, and reads it back
 * through an external deserializer.
 */
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using Voice.Domain.Shared.Services;

namespace Voice.Domain.Services;

/// <summary>
/// Сериализатор экзаменационного хедера в формат XML
/// </summary>
internal class HeaderXmlSerializer<T> : IHeaderSerializer<T> where T : class
{
    public string Serialize(T header)
    {
        var ns = new XmlSerializerNamespaces();
        // Mapping an empty prefix to an empty namespace keeps the default xmlns:xsi and xmlns:xsd
        // attributes off the root element.
        ns.Add("", "");
        var settings = new XmlWriterSettings()
        {
            OmitXmlDeclaration = true,
            Indent = true
        };

        using var ms = new MemoryStream();
        using var writer = XmlWriter.Create(ms, settings);
        var serializer = new XmlSerializer(typeof(T));
        serializer.Serialize(writer, header, ns);
        ms.Flush();
        // The stream is rewound so the reader starts from the first byte the writer produced.
        ms.Seek(0, SeekOrigin.Begin);

        using var reader = new StreamReader(ms);
        return reader.ReadToEnd();
    }

    public T Deserialize(string data)
    {
        return global::Kim.Serializer.Serializer.XSerializer.DeserializeFromStr<T>(data);
    }
}
