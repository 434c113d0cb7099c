using Files.Core;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

/// <summary>
/// Writes through Files.Core: the folders are made, an existing file is overwritten, and the MD5 of what
/// reached the disk is checked against the data and given back.
/// </summary>
internal class FileSaver : IFileSaver
{
    public string Save(string fullName, byte[] data) =>
        FileManager.SaveFile(fullName, data, checkHash: true, overWrite: true).Md5Hash;
}
