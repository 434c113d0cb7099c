/*
 * Lists the four kinds of form field the module tells apart.
 */
namespace RecognitionModule.Core.Enums
{
    /// <summary>Тип поля бланка</summary>
    public enum FieldTypesEnum
    {
        WithCells,
        WithoutCells,
        Checkbox,
        Signature
    }
}
