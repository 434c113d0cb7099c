namespace Scan.Application.Services
{
    /// <summary>
    /// Аргументы для фоновой обработки сканированного изображения.
    /// </summary>
    public class ProcessImageArgument
    {
        /// <summary>
        /// Формат файла (например, png, tif).
        /// </summary>
        public string ImageFormat { get; set; }

        /// <summary>
        /// Имя сохраненного файла.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Содержимое файла на диске.
        /// </summary>
        public byte[] FileData { get; set; }

        /// <summary>
        /// Дата последней записи файла.
        /// </summary>
        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// Идентификатор экзамена.
        /// </summary>
        public int ExamModuleId { get; set; }

        /// <summary>
        /// Идентификатор сессии сканирования.
        /// </summary>
        public int ScanSessionId { get; set; }
    }
}
