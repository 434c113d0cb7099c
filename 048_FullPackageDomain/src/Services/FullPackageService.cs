/*
 * Stores, finds, reads and deletes full-package files kept in one folder that a subclass supplies
 * through FullPackageFolder. Files are found by the MD5 hash of their contents, not by name:
 * GetFilePathByHash scans the folder, and the read, delete and existence methods all go through
 * it. When a hash matches no file, the InternetPackages table is queried only to name the package
 * in the error message. Read failures other than FileNotFoundException are rethrown as
 * FileNotFoundException, so callers catch a single exception type.
 */
using AutoMapper;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Ef;
using FullPackage.Domain.Shared.Models;
using FullPackage.Domain.Shared.Services;
using Kim.Creator.FullPackages;
using Kim.Creator.Package;
using Kim.Entities.Packages;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using System.Collections.Generic;
using FullPackageMetadata = FullPackage.Domain.Shared.Models.FullPackageMetadata;

namespace FullPackage.Domain.Services;

public abstract class FullPackageService : IFullPackageService
{
    private readonly IMapper _mapper;
    private readonly IFullPackageCreator _packageCreator;
    private readonly IPackageCreator _packager;
    private readonly IRepository<ExamManagementDbContext> _repository;
    /// <summary>
    /// This is called again on every operation rather than cached, so each call uses whatever
    /// folder the subclass returns at that moment.
    /// </summary>
    protected abstract string FullPackageFolder();

    public FullPackageService(IFullPackageCreator packageCreator,
        IPackageCreator packager,
        IRepository<ExamManagementDbContext> repository,
        IMapper mapper)
    {
        _packageCreator = packageCreator;
        _packager = packager;
        _mapper = mapper;
        _repository = repository;
    }

    public async Task<FullPackageMetadata> ReadMetadataAsync(string packageHash)
    {
        string? filePath = null;
        try
        {
            // Hashing every file is blocking I/O, so it runs on the thread pool; a null result
            // means the hash was empty, the folder is missing or no file matched.
            filePath = await Task.Run(() => GetFilePathByHash(packageHash));
            if (filePath == null)
            {
                // The database lookup only sharpens the message; if no row matches, the message
                // falls back to printing the hash itself.
                string? fileName = await GetFileNameByHashFromDbAsync(packageHash);

                throw new FileNotFoundException(string.IsNullOrEmpty(fileName)
                    ? $"Не удалось найти интернет-пакет в БД. Хэш: {packageHash}"
                    : $"Не удалось найти интернет-пакет {fileName}");
            }

            return await ReadMetadataByPathAsync(filePath);
        }
        catch (FileNotFoundException)
        {
            // This rethrows the not-found error unchanged so the general handler below does not
            // wrap it a second time.
            throw;
        }
        catch (Exception e)
        {
            // Any other failure, such as an unreadable package or a database error, becomes
            // FileNotFoundException with the original as its inner exception; filePath is still
            // null if the failure came before the search returned.
            throw new FileNotFoundException($"Ошибка при чтении метаданных пакета {filePath}", e);
        }
    }
    
    public async Task<FullPackageMetadata> ReadMetadataByPathAsync(string fullPath)
    {
        if (!File.Exists(fullPath))
        {
            throw new FileNotFoundException($"Файл не найден: {fullPath}");
        }

        // FileShare.Read lets other readers open the same package while its metadata is parsed.
        await using var targetStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read);

        var kimJsonMetadataEntity = _packageCreator.ReadFullPackageMetadata(targetStream, new FullPackageMetadataValidator()
        {
            IgnoreHash = false
        });

        return _mapper.Map<FullPackageMetadata>(kimJsonMetadataEntity);
    }
    public async Task SaveFileAsync(string fullFileName)
    {
        string folderName = FullPackageFolder();
        if (!Directory.Exists(folderName))
        {
            Directory.CreateDirectory(folderName);
        }

        await using var sourceStream = File.Open(fullFileName, FileMode.Open, FileAccess.Read);

        // Only the source file name is kept, so a file with the same name already in the folder is
        // replaced even if its contents differ.
        string targetPath = Path.Combine(folderName, Path.GetFileName(fullFileName));
        await using var targetStream = new FileStream(targetPath, FileMode.OpenOrCreate, FileAccess.ReadWrite,
            FileShare.ReadWrite);
        // OpenOrCreate keeps existing bytes, so truncating first matters: copying a 60-byte file
        // over a 100-byte one would otherwise leave bytes 60–99 of the old file behind.
        targetStream.SetLength(0);
        targetStream.Position = 0;

        await sourceStream.CopyToAsync(targetStream);
    }

    public async Task DeleteFileAsync(string packageHash)
    {
        // An empty hash or a missing folder means there is nothing to delete, so the method
        // returns quietly instead of throwing.
        if (string.IsNullOrEmpty(packageHash))
        {
            return;
        }

        if (!Directory.Exists(FullPackageFolder()))
        {
            return;
        }

        await Task.Run(() =>
        {
            var fullFileName = GetFilePathByHash(packageHash);
            if (fullFileName == null)
            {
                return;
            }

            // Only the first file whose MD5 matches is deleted; a hash that matches nothing is a
            // silent no-op.
            File.Delete(fullFileName);
        });
    }

    public async Task<List<KimPackage>> ReadFullPackageAsync(string packageHash, PackageType packageType)
    {
        string? filePath = null;
        try
        {
            filePath = await Task.Run(() => GetFilePathByHash(packageHash));
            if (filePath == null)
            {
                var fileName = await GetFileNameByHashFromDbAsync(packageHash);

                throw new FileNotFoundException(string.IsNullOrEmpty(fileName)
                    ? $"Не удалось найти интернет-пакет в БД. Хэш: {packageHash}"
                    : $"Не удалось найти интернет-пакет {fileName}");
            }

            // The cast requires the injected IPackageCreator to be the concrete PackageCreator;
            // any other type throws, and the catch below reports that as FileNotFoundException.
            // Each returned tuple supplies the package id, its order and the entities mapped to
            // shared Kim models.
            return ((PackageCreator)_packager).ReadKimPackageFromFullPackage(filePath, packageType, new List<int>()).Select(i => new KimPackage()
            {
                PackageId = i.Item1,
                Order = i.Item2,
                Kims = _mapper.Map<List<Shared.Models.Kim>>(i.Item3)
            }).ToList();
        }
        catch (FileNotFoundException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new FileNotFoundException($"Ошибка при чтении метаданных пакета {filePath}", e);
        }
    }

    /// <summary>
    /// Per-file errors do not stop the loop, so every file is tried. If any file failed, all the
    /// failures are thrown together in one AggregateException, and the names already deleted are
    /// not returned.
    /// </summary>
    public List<string> DeleteOldPackage(List<FullPackageFile> exceptList)
    {
        var folderName = FullPackageFolder();
        List<string> deletedList = [];

        if (!Directory.Exists(folderName)) return deletedList;

        var packageFiles = Directory.GetFiles(folderName, "*");
        List<Exception> errors = [];

        foreach (var file in packageFiles)
        {
            try
            {
                string? currentFileHash;
                // The stream is closed before File.Delete below; on Windows an open handle without
                // delete sharing would block the deletion.
                using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    currentFileHash = fileStream.GetMd5Hash();
                }

                // The comparison ignores case, so a listed hash written as "AB12…" still protects
                // a file whose computed hash is "ab12…".
                var isExcepted = exceptList.Any(package =>
                    string.Equals(package.Md5Hash, currentFileHash, StringComparison.OrdinalIgnoreCase));

                if (!isExcepted)
                {
                    File.Delete(file);
                    deletedList.Add(Path.GetFileName(file));
                }
            }
            catch (Exception ex)
            {
                errors.Add(new Exception($"Ошибка при обработке файла {file}", ex));
            }
        }

        if (errors.Any())
        {
            throw new AggregateException("Ошибки при удалении старых пакетов", errors);
        }

        return deletedList;
    }

    public bool FileExists(string packageHash)
    {
        return GetFilePathByHash(packageHash) != null;
    }
    
    /// <summary>
    /// Each call opens and hashes files until one matches, so the cost grows with the folder's
    /// total size. If several files have identical contents, the first file returned by
    /// Directory.GetFiles wins.
    /// </summary>
    private string? GetFilePathByHash(string targetHash)
    {
        if (string.IsNullOrEmpty(targetHash))
            return null;

        var folderName = FullPackageFolder();
        if (!Directory.Exists(folderName)) return null;

        var files = Directory.GetFiles(folderName, "*");

        foreach (var file in files)
        {
            try
            {
                // A file that cannot be opened or hashed is skipped by the empty catch, so a
                // locked file makes its hash look absent instead of failing the search.
                using var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                var md5Hash = fileStream.GetMd5Hash();

                if (string.Equals(md5Hash, targetHash, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            catch
            {
                // ignored
            }
        }

        return null;
    }

    private async Task<string?> GetFileNameByHashFromDbAsync(string packageHash)
    {
        // Returns the FileName of the first row whose PackageHash equals the hash, or null if none
        // does; the database performs the comparison.
        return await _repository.ExecuteAsync(async ctx =>
        {
            return await ctx.InternetPackages
                .Where(p => p.PackageHash == packageHash)
                .Select(p => p.FileName)
                .FirstOrDefaultAsync();
        });
    }
}
