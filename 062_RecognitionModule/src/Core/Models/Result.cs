/*
 * Carries an operation's id, success flag, error text and processed image bytes.
 */
namespace RecognitionModule.Core.Models
{
    /// <summary>Общий результат операции модуля</summary>
    public class Result
    {
        public Guid OperationId { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
        public byte[] ProcessedImage { get; set; }
    }
}
