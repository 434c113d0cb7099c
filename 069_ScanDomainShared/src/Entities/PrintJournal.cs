/*
 * Records one print run per row: the exam module and file printed, the auditorium code, the number
 * of sets printed, and a hash and value identifying the printing computer.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExamManagement.Domain.Shared.Entities;

namespace Scan.Domain.Shared.Entities;

public class PrintJournal
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    public int ExamModuleId { get; set; }
    public string FileName { get; set; }
    public int AuditoriumCode { get; set; }
    public int PrintedSetCount { get; set; }
    public string ComputerUniqueHash { get; set; }
    public string ComputerUniqueValue { get; set; }

    /// <summary>
    /// ExamModuleId is the foreign key for this navigation, and the database generates Id.
    /// </summary>
    [ForeignKey(nameof(ExamModuleId))]
    public ExamModule ExamModule { get; set; }
}
