using System.Text.Json.Serialization;
using Kim.Common.Infrastructure.Enums;
using Scheduler.Core.Enums;

namespace Kege.Application.Contracts.Models.Export.CoverDocs;

/// <inheritdoc />
public class KegePackage
{
	/// <summary>
	/// Тип выгружаемого файла
	/// </summary>
	public TypeFile File { get; set; }
	/// <summary>
	/// Дата создания
	/// </summary>
	public DateTime CreateDate { get; set; }
	/// <summary>
	/// Название региона
	/// </summary>
	[JsonIgnore]
	public string? RegionName { get; set; }
	/// <summary>
	/// Код региона
	/// </summary>
	public int RegionCode { get; set; }
	/// <summary>
	/// Код РЦОИ
	/// </summary>
	public int StationCode { get; set; }
	/// <summary>
	/// Технический номер компьютера
	/// </summary>
	public int ExportComputer { get; set; }
	/// <summary>
	/// Код предмета
	/// </summary>
	public int SubjectCode { get; set; }
	/// <summary>
	/// Название предмета
	/// </summary>
	[JsonIgnore]
	public string? SubjectName { get; set; }
	/// <summary>
	/// Дата проведения экзамена
	/// </summary>
	public DateTime ExamDate { get; set; }
	/// <summary>
	/// Режим экзамена
	/// </summary>
	public ExamType ExamType { get; set; }
	/// <summary>
	/// Аудитория
	/// </summary>
	public KegeAuditorium? Auditorium { get; set; }
}
