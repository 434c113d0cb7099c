using System.Xml.Serialization;

namespace Voice.Domain.Shared.Models.Export;

public class Record
{
    public Record()
    {
        HashList = new();
    }

    [XmlElement("id")]
    public int Id { get; set; }

    [XmlIgnore]
    public DateTime StartTime { get; set; }

    /// <summary>
    /// FORMAT MM/dd/yyyy HH:mm:ss
    /// </summary>
    [XmlElement("start-time")]
    public string StartTimeStr
    {
        get => $"{StartTime:MM'/'dd'/'yyyy HH:mm:ss}";
        set
        {
            if (DateTime.TryParseExact(value, "MM'/'dd'/'yyyy HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out var parsedDate))
            {
                StartTime = parsedDate;
            }
            else
            {
                throw new ArgumentException("Invalid date format. Please provide a date in MM'/'dd'/'yyyy HH:mm:ss format.");
            }
        }
    }

    [XmlElement("path")]
    public string FileName { get; set; }

    [XmlElement("samples")]
    public int Samples { get; set; }

    /// <summary>
    /// Частота дискетизации в Гц
    /// </summary>
    [XmlElement("rate")]
    public int Rate { get; set; }

    /// <summary>
    /// Кол-во бит на одно измерение (акустическую волну)
    /// </summary>
    [XmlElement("bps")]
    public int Bps { get; set; }

    /// <summary>
    /// Кол-во каналов (моно\стерео)
    /// </summary>
    [XmlElement("channels")]
    public int Channels { get; set; }

    [XmlElement("hash")]
    public string Hash { get; set; }

    /// <summary>
    /// Средняя громкость
    /// </summary>
    [XmlElement("volume-avg")]
    public float VolumeAvg { get; set; }

    /// <summary>
    /// Пиковая громкость
    /// </summary>
    [XmlElement("volume-max")]
    public float VolumeMax { get; set; }

    /// <summary>
    /// Идентификатор сделанного фото
    /// </summary>
    [XmlElement("photo")]
    public int PhotoNumber { get; set; }

    /// <summary>
    /// Описание шага записи (может быть пустым)
    /// </summary>
    [XmlElement("tag")]
    public string Tag { get; set; }

    [XmlArray("hashlist")]
    [XmlArrayItem("item")]
    public List<string> HashList { get; set; }
}
