/*
 * Outcome of a key upload: the file name, a success flag, a reason text and the key.
 */
using PrintDbo.Application.Contracts.Enums;

namespace PrintDbo.Application.Contracts.Models;

public class UploadKeyResult
{
    public string FileName { get; set; }

    public bool Success { get; set; }

    public string Reason { get; set; }

    public Dbo2Key Key { get; set; }
}
