/*
 * Groups the logger settings with the UseSiftAlignment flag for recognition.
 */
using RecognitionModule.Core.Logging.Models;

namespace RecognitionModule.Core.Models
{
    /// <summary>Настройки распознавания</summary>
    public class RecognitionSettings
    {
        public LoggerSettings LoggerSettings { get; set; }
        public bool UseSiftAlignment { get; set; }
    }
}
