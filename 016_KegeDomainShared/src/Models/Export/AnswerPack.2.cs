/*
 * Serializes an XML Root element whose repeated AnswerFile children, with no wrapping list
 * element, fill Items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Kege.Domain.Shared.Models.Export
{
    [XmlRoot(ElementName = "Root")]
    public class AnswerPack
    {
        public AnswerPack()
        {
            // Starts empty so entries can be added without a null check.
            Items = new List<AnswerFile>();
        }

        [XmlElement(ElementName = "AnswerFile")]
        public List<AnswerFile> Items { get; set; }
    }
}
