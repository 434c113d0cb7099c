/*
 * Root of the exported exam XML, serialized by XmlSerializer as an exam element with no namespace.
 * Typed values such as ExamDate are marked XmlIgnore and reach the XML only through string twins
 * in fixed formats. The constructor fills Log, Persons and Streams, so a fresh exam writes empty
 * log, persons and streams elements instead of leaving them out.
 */
using System.Xml.Serialization;

namespace Voice.Domain.Shared.Models.Export;

[XmlRoot(ElementName = "exam", Namespace = "", IsNullable = false)]
public class Exam
{
    public Exam()
    {
        Log = new();
        Persons = new();
        Streams = string.Empty;
    }

    [XmlElement("region")]
    public string Region { get; set; }

    /// <summary>
    /// Код-предмета
    /// </summary>
    [XmlElement("subject")]
    public string SubjectCode { get; set; }

    [XmlElement("subjectName")]
    public string SubjectName { get; set; }

    [XmlIgnore]
    public DateTime ExamDate { get; set; }

    [XmlElement("date")]
    public string ExamDateStr
    {
        get => $"{ExamDate:yyyy.MM.dd}";
        set
        {
            // A null provider means the current culture is used. Any text not exactly in
            // yyyy.MM.dd form, including null or empty, throws, so deserializing the document
            // fails.
            if (DateTime.TryParseExact(value, "yyyy.MM.dd", null, System.Globalization.DateTimeStyles.None, out var parsedDate))
            {
                ExamDate = parsedDate;
            }
            else
            {
                throw new ArgumentException("Invalid date format. Please provide a date in yyyy.MM.dd format.");
            }
        }
    }

    [XmlElement("ppe")]
    public string StationCode { get; set; }

    [XmlElement("auditory")]
    public string AuditoirumCode { get; set; }

    [XmlElement("place")]
    public string ComputerNumber { get; set; }

    [XmlElement("tag")]
    public string Tag { get; set; }

    [XmlIgnore]
    public bool Restored { get; set; }

    [XmlElement("streams")]
    public string Streams { get; set; }

    [XmlElement("restored")]
    [XmlIgnore]
    public string RestoredStr => Restored ? "True" : "False";

    [XmlArray("log")]
    [XmlArrayItem("entry")]
    public List<LogItem> Log { get; set; }

    [XmlArray("persons")]
    [XmlArrayItem("person")]
    public List<Person> Persons { get; set; }
}
