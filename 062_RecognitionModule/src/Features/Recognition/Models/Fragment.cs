namespace RecognitionModule.Features.Recognition.Models
{
    /// <summary>
    /// Фрагмент для предпросмотра.
    /// </summary>
    public class Fragment
    {
        /// <summary>
        /// Наименование фрагмента.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Изображение фрагмента.
        /// </summary>
        public byte[]? Image { get; set; }
    }
}
