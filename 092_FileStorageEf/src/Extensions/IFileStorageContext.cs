using Microsoft.EntityFrameworkCore;

namespace FileStorage.Ef.Extensions;

/// <summary>
/// A context that holds the Files table, as FileService needs it.
/// </summary>
public interface IFileStorageContext
{
    DbSet<FileStorage.Domain.Entities.Files> Files { get; set; }
}
