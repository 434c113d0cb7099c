/*
 * A wrapper whose Value becomes the text content of its XML element rather than a child element.
 */
using System.Xml.Serialization;

namespace Kege.Domain.Shared.Models.Export;

[Serializable]
public class Answer
{
    [XmlText]
    public string Value { get; set; }
}
