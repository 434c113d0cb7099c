/*
 * Turns KIM XML bytes into a KimStructure: the bytes are first loaded into an XmlDocument, then
 * its text is deserialized.
 */
using Kege.Domain.Shared.Models.Kim;
using System.Xml;
using System.Xml.Serialization;

namespace Kege.Domain.Services
{
    internal static class KegeKimDeserializer
    {
        public static KimStructure Deserialize(byte[] data)
        {
            var doc = new XmlDocument();

            var serializer = new XmlSerializer(typeof(KimStructure));
            using (var stream = new MemoryStream(data))
            {
                doc.Load(stream);
            }

            // The serializer reads the already decoded document text.
            using var reader = new StringReader(doc.InnerXml);

            return (KimStructure)serializer.Deserialize(reader);
        }
    }
}
