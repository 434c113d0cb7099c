/*
 * One exported task, written as an XML element with Number, Label, PDFPageNumber and AnswerType
 * attributes and a child Answer element.
 */
using Kege.Domain.Shared.Models.Kim;

namespace Kege.Domain.Shared.Models.Export;

[Serializable]
public class Question
{
    /// <summary>
    /// XmlSerializer needs a parameterless constructor.
    /// </summary>
    public Question(){}

    public Question(KegeTask task, string answerValue)
    {
        Number = task.Number;
        Label = task.Label;
        PDFPageNumber = task.PdfPageNumber;
        // The enum name is lowercased, so Field is written as "field".
        AnswerType = task.AnswerStructure.AnswerType.ToString().ToLower();
        // An Answer element is created even when answerValue is null.
        Answer = new Answer(){Value = answerValue};
    }
    
    [XmlElement]
    public Answer Answer { get; set; }
    
    [XmlAttribute]
    public string AnswerType { get; set; }
    
    [XmlAttribute]
    public string Label { get; set; }
    
    [XmlAttribute]
    public int Number { get; set; }

    [XmlAttribute]
    public int PDFPageNumber { get; set; }
}
