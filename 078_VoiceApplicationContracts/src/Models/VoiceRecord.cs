/*
 * Recording payload passed to SaveRecordAsync and SaveRecordChunkAsync, holding the file in memory
 * as bytes with its name and content type; the exam module and KIM number are passed as separate
 * arguments.
 */
using Voice.Application.Contracts.Enums;

namespace Voice.Application.Contracts.Models;

public class VoiceRecord
{
    public int TaskNumber { get; set; }
    public RecordType RecordType { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public int PhotoNumber { get; set; }
    public int ChunkIndex { get; set; }
    public string FileName { get; set; }
    public string ContentType { get; set; }
    public byte[] File { get; set; }
}
