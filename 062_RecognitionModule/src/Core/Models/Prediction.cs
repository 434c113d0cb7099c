namespace RecognitionModule.Core.Models
{
    /// <summary>Предсказание: метка символа и её вероятность</summary>
    public class Prediction
    {
        public string Label { get; set; }
        public float Confidence { get; set; }
    }
}
