/*
 * Holds the log folder, whether images are saved and the minimum level; the defaults are a
 * relative folder and Information.
 */
using Microsoft.Extensions.Logging;

namespace RecognitionModule.Core.Logging.Models
{
    /// <summary>Настройки журнала модуля</summary>
    public class LoggerSettings
    {
        public string LogDirectory { get; set; } = "RecognitionModuleLog";
        public bool SaveImages { get; set; }
        public LogLevel Level { get; set; } = LogLevel.Information;
    }
}
