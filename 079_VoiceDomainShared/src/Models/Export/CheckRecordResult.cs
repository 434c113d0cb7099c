namespace Voice.Domain.Shared.Models.Export;

/// <summary>
/// Результат проверки записей
/// </summary>
public class CheckRecordResult
{
    public bool CanExport { get; set; }
    public bool HasWarnings { get; set; }
    public string ErrorMessage { get; set; }
}
