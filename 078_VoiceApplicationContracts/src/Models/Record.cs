/*
 * Upload form for one recording or chunk, carrying the exam module and KIM number along with an
 * ASP.NET Core IFormFile; VoiceRecord has the same timing fields but holds the file as bytes.
 */
using Microsoft.AspNetCore.Http;
using Voice.Application.Contracts.Enums;

namespace Voice.Application.Contracts.Models;

public class Record
{
    public int ExamModuleId { get; set; }
    /// <summary>
    /// Only the values 1 and 2 name a RecordType, so a field left at 0 matches neither.
    /// </summary>
    public RecordType RecordType { get; set; }
    public int TaskNumber { get; set; }
    public string KimNumber { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public int PhotoNumber { get; set; }
    public int ChunkIndex { get; set; }
    public IFormFile File { get; set; }
}
