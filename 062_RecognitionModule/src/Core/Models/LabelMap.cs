using System.Reflection;

namespace RecognitionModule.Core.Models
{
    /// <summary>Метки выходов модели НС по порядку: settings/model/labels.txt, одна метка в строке</summary>
    public static class LabelMap
    {
        public static readonly string[] Labels = File.ReadAllLines(Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "settings", "model", "labels.txt"));
    }
}
