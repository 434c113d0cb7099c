namespace RecognitionModule.Core.Logging.Models
{
    /// <summary>Логи модуля в виде zip-архива</summary>
    public class GetLogsResult
    {
        public byte[] Log { get; set; }
        public string ErrorMessage { get; set; }
    }
}
