/*
 * One entry of the exported exam log, written as an entry element inside Exam.Log. Time is hidden
 * from XML and round-trips through TimeStr, while level and logger are written as enum values,
 * LogLevel using its XmlEnum names INFO, WARN and ERROR.
 */
using System.Xml.Serialization;
using Voice.Domain.Shared.Enums;

namespace Voice.Domain.Shared.Models.Export;

public class LogItem
{
    /// <summary>
    /// Дата и время события
    /// </summary>
    [XmlIgnore]
    public DateTime Time { get; set; }

    [XmlElement("time")]
    public string TimeStr
    {
        // The quoted slashes stay literal slashes in any culture, and HH gives 24-hour time.
        get => $"{Time:MM'/'dd'/'yyyy HH:mm:ss}";
        set
        {
            if (DateTime.TryParseExact(value, "MM'/'dd'/'yyyy HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out var parsedDate))
            {
                Time = parsedDate;
            }
            else
            {
                throw new ArgumentException("Invalid date format. Please provide a date in MM'/'dd'/'yyyy HH:mm:ss format.");
            }
        }
    }

    /// <summary>
    /// Тип события
    /// </summary>
    [XmlElement("type")]
    public LogLevel LogLevel { get; set; }

    [XmlElement("logger")]
    public VoiceKimState State { get; set; }

    /// <summary>
    /// Описание события
    /// </summary>
    [XmlElement("message")]
    public string Message { get; set; }
}
