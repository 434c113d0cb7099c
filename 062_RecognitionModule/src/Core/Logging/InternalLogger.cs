/*
 * Writes module log lines that pass a minimum level to one text file per day, and can save an
 * image beside them. Each line is stamped with the time and level, and operation messages carry
 * the operation id in brackets. All instances share one static lock, so appends from different
 * threads or loggers do not interleave.
 */
using Microsoft.Extensions.Logging;
using RecognitionModule.Core.Logging.Models;

namespace RecognitionModule.Core.Logging
{
    /// <summary>Журнал модуля: строки в файл дня в LogDirectory, изображения рядом при SaveImages</summary>
    public class InternalLogger
    {
        private static readonly object Sync = new();
        private readonly LoggerSettings _settings;

        public InternalLogger(LoggerSettings settings)
        {
            _settings = settings;
            // Creates the folder up front so the first append and image write have a directory to
            // go into.
            Directory.CreateDirectory(settings.LogDirectory);
        }

        public void LogSystemEvent(string message, LogLevel level = LogLevel.Information) => Write(level, message);

        public void Log(Guid operationId, string message, LogLevel level = LogLevel.Information) => Write(level, $"[{operationId}] {message}");

        public void Log(Guid operationId, string message, byte[] image, LogLevel level = LogLevel.Information)
        {
            Log(operationId, message, level);
            // The image is saved only when its message passes the level filter, named by operation
            // id and the time to the millisecond.
            if (_settings.SaveImages && level >= _settings.Level)
                File.WriteAllBytes(Path.Combine(_settings.LogDirectory, $"{operationId}_{DateTime.Now:HHmmssfff}.img"), image);
        }

        private void Write(LogLevel level, string message)
        {
            if (level < _settings.Level)
                return;
            lock (Sync)
                File.AppendAllText(Path.Combine(_settings.LogDirectory, $"recognition_{DateTime.Now:yyyyMMdd}.log"),
                    $"{DateTime.Now:HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
        }
    }
}
