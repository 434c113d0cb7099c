using System.Text.Json.Serialization;

namespace Kege.Application.Contracts.Models.Export.CoverDocs;

/// <inheritdoc />
public class KegeAuditorium
{
	/// <summary>
	/// Номер аудитории
	/// </summary>
	public int AuditoriumCode { get; set; }
	/// <summary>
	/// Количество выполненных работ
	/// </summary>
	public int WorkCount { get; set; }
	/// <summary>
    /// Количество участников в аудитории
    /// </summary>
	public int? ParticipantCount { get; set; }
	/// <summary>
	/// Файлы выгрузок ответов в аудитории
	/// </summary>
	[JsonIgnore]
	public List<KegeAnswer>? Answers { get; set; }
}
