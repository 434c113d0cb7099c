/*
 * Holds one image file's bytes, name and last write time, together with the exam module and scan
 * session ids it belongs to, as a plain settable data object.
 */
using Scan.Domain.Shared.Entities;

namespace Scan.Application.Services;

public class ProcessImageArgument
{
    public byte[] FileData
    {
        get;
        set;
    }

    public string FileName
    {
        get;
        set;
    }

    public DateTime LastWriteTime
    {
        get;
        set;
    }

    public int ExamModuleId
    {
        get;
        set;
    }

    public int ScanSessionId
    {
        get;
        set;
    }
}
