namespace Kege.Application.Contracts.Models.Export;

public class KegeExportItem
{
    /// <summary>
    /// Код РЦОИ
    /// </summary>
    public int Region { get; set; }

    /// <summary>
    /// Код ППЭ
    /// </summary>
    public int Ppe { get; set; }

    /// <summary>
    /// Дата ЕГЭ
    /// </summary>
    public DateTime ExamDate { get; set; }

    /// <summary>
    /// Предмет ЕГЭ
    /// </summary>
    public int Subject { get; set; }

    /// <summary>
    /// Имя файла с расширением
    /// </summary>
    public string? FileName { get; set; }

    /// <summary>
    /// Полный путь к выгрузке
    /// </summary>
    public string FullFileName { get; set; }
}
