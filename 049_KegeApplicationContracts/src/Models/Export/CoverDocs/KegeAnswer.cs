namespace Kege.Application.Contracts.Models.Export.CoverDocs;

/// <inheritdoc />
public class KegeAnswer
{
	public int Order { get; set; }
	/// <summary>
	/// Имя файла выгрузки
	/// </summary>
	public string? FileName { get; set; }
	/// <summary>
	/// Технический номер компьютера
	/// </summary>
	public string? ComputerNumber { get; set; }
	/// <summary>
	/// Количество ответов
	/// </summary>
	public int AnswerCount { get; set; }
	/// <summary>
	/// Контрольная сумма файла
	/// </summary>
	public string? CheckSum { get; set; }
	/// <summary>
	/// Размер файла
	/// </summary>
	public long Size { get; set; }
}
