namespace RecognitionModule.Core.Enums
{
    /// <summary>Какие изображения вернуть после нарезки: поля, ячеек или и то и другое</summary>
    public enum CropResultModeEnum
    {
        Default,
        Cells,
        FieldAndCells
    }
}
