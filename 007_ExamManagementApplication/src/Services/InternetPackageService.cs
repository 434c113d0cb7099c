/*
 * Manages internet-package records in the database and the package files kept by the full-package
 * service, linking each record to its file by an MD5 hash of the file's bytes. Uploads read
 * metadata from the file and look for an existing record with the same subject code and exam date.
 * A matching hash reuses that record, while a different one replaces or updates it inside a
 * transaction. CheckAsync reports whether a replacement needs confirmation, and DownloadAsync
 * performs it only when called with force. A replaced file is deleted only after the commit. The
 * remaining methods list and look up packages, verify that a module's package file still exists on
 * disk, and clear out records or stored files.
 */
using System.Security.Cryptography;
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Ef;
using ExamManagement.Domain.Shared.Enums;
using FullPackage.Domain.Shared.Models;
using FullPackage.Domain.Shared.Services;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Scheduler.Core.Async;
using Entities = ExamManagement.Domain.Shared.Entities;
using Shared.Application.Contracts.Services;
using StationRegion = ExamManagement.Domain.Shared.Enums.StationRegion;
using ExamState = ExamManagement.Domain.Shared.Enums.ExamState;
using ChecklistItemType = ExamManagement.Application.Contracts.Enums.ChecklistItemType;

namespace ExamManagement.Application.Services;

internal class InternetPackageService : IInternetPackageService
{
    private readonly IChecklistService _checklistService;
    private readonly IConfigurationService _configurationService;
    private readonly IFullPackageService _fullPackageService;
    private readonly ILogger<InternetPackageService> _logger;
    private readonly IMapper _mapper;
    /// <summary>
    /// Every database access goes through ExecuteAsync, which passes a context to the lambda.
    /// Transactions opened inside a lambda are disposed when that lambda ends.
    /// </summary>
    private readonly IRepository<ExamManagementDbContext> _repository;
    private readonly IScheduleManager _scheduleManager;
    private readonly ISettingsService _settingsService;

    public InternetPackageService(IRepository<ExamManagementDbContext> repository,
        IScheduleManager scheduleManager,
        IChecklistService checklistService,
        IConfigurationService configurationService,
        IFullPackageService fullPackageService,
        ISettingsService settingsService,
        IMapper mapper,
        ILogger<InternetPackageService> logger)
    {
        _repository = repository;
        _scheduleManager = scheduleManager;
        _configurationService = configurationService;
        _checklistService = checklistService;
        _fullPackageService = fullPackageService;
        _settingsService = settingsService;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// The projection is applied to the query, so only mapped columns are read. Results are sorted
    /// by exam date, then by subject code.
    /// </summary>
    public async Task<List<InternetPackage>> GetAsync()
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            return await _mapper.ProjectTo<InternetPackage>(ctx.InternetPackages
                    .OrderBy(i => i.ExamDate)
                    .ThenBy(i => i.SubjectCode))
                .ToListAsync();
        });
    }

    /// <summary>
    /// Removes every package, the exams attached to them, and all passport rows. It returns the
    /// stored file names of the removed records; the files themselves are not touched here.
    /// </summary>
    public async Task<List<string>> DeleteFullPackagesAsync()
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var result = await ctx.InternetPackages.Include(x => x.Exams).ToArrayAsync();
            // The packages are loaded before the transaction opens, and the names returned below
            // come from that loaded snapshot.
            await using var tran = await ctx.Database.BeginTransactionAsync();

            var packageNames = result.Select(x => x.FileName).ToList();

            // Exams are queued for removal before their packages, so the dependent rows are
            // deleted in the same save.
            ctx.Exams.RemoveRange(result.SelectMany(z => z.Exams));
            ctx.InternetPackages.RemoveRange(result);
            await ctx.SaveChangesAsync();

            // ExecuteDeleteAsync runs straight against the database without the change tracker and
            // removes every passport row, whatever package it belongs to.
            await ctx.Passports.ExecuteDeleteAsync();
            await ctx.SaveChangesAsync();

            // If anything above throws, the await using disposes the uncommitted transaction and
            // none of the deletions persist.
            await tran.CommitAsync();

            return packageNames;
        });
    }

    /// <summary>
    /// Returns null when no package has this id.
    /// </summary>
    public async Task<InternetPackage> GetAsync(int id)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            return await _mapper.ProjectTo<InternetPackage>(ctx.InternetPackages.Where(p => p.Id == id))
                .FirstOrDefaultAsync();
        });
    }

    /// <summary>
    /// Follows module to exam to package. The result is null when the module id is not found.
    /// </summary>
    public async Task<InternetPackage> GetByExamModuleAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            return await _mapper.ProjectTo<InternetPackage>(
                    ctx.ExamModules
                        .Where(em => em.Id == examModuleId)
                        .Select(em => em.Exam.InternetPackage))
                .FirstOrDefaultAsync();
        });
    }

    /// <summary>
    /// A dry run before DownloadAsync that never writes anything. It rejects wrong formats and
    /// wrong regions, and flags when an existing package with different contents would be replaced.
    /// </summary>
    public async Task<InternetPackageCheckResult> CheckAsync(string packageFileName)
    {
        try
        {
            string hash;
            hash = "";
            // Hashing comes first, so a missing or unreadable file goes straight to the catch
            // block and its message becomes the Reason.
            await using (var fs = new FileStream(packageFileName, FileMode.Open, FileAccess.Read))
            {
                hash = fs.GetMd5Hash();
            }

            string reason;
            var metadata = await _fullPackageService.ReadMetadataByPathAsync(packageFileName);
            if (metadata == null)
                throw new InvalidOperationException(
                    "Загрузка запрещена. Неправильный формат файла или интернет-пакет поврежден");

            var station = await _settingsService.GetStationAsync();
            // The package's region code must match the station's configured region.
            // UploadNewInternetPackageAsync can instead overwrite the station region.
            if (station.RegionCode != metadata.RegionCode)
                throw new InvalidOperationException(
                    "Загрузка запрещена. Регион интернет-пакета не соответствует текущим настройкам АРМ");

            // The lookup key is subject code plus exam date, the same key DownloadAsync uses. The
            // ! only silences a nullable warning, so existingIp can still be null.
            var existingIp =
                (await _repository.ExecuteAsync(ctx => ctx.InternetPackages.FirstOrDefaultAsync(p =>
                    p.SubjectCode == metadata.SubjectCode &&
                    p.ExamDate == metadata.ExamDate)))!;
            // Confirmation is needed only when a record exists and its hash differs. For example,
            // stored hash "a" and new hash "b" give true, while re-sending the identical file
            // gives false.
            var confirm = hash != existingIp?.PackageHash && existingIp != null;
            reason = confirm
                ? $"Интернет-пакет для экзамена {existingIp!.SubjectCode:00} - {existingIp.SubjectName} на {existingIp.ExamDate:dd.MM.yyyy} уже&nbsp;загружен.<br>Заменить интернет-пакет?"
                : null;

            // CanDownload is set only on this success path. In the catch block it keeps its
            // default value.
            return new InternetPackageCheckResult
            {
                FileName = packageFileName,
                CanDownload = true,
                ConfirmationRequired = confirm,
                Reason = reason
            };
        }
        catch (Exception ifp)
        {
            _logger.LogError(ifp, "Ошибка загрузки интернет-пакета");
            // Any thrown message, such as the region or format rejections, reaches the caller as
            // Reason.
            return new InternetPackageCheckResult
            {
                FileName = packageFileName,
                Reason = ifp.Message
            };
        }
    }

    /// <summary>
    /// Throws the same user-facing error for every failure, whether the record is missing, the
    /// folder is missing, or no file matches. Only the log tells the failures apart.
    /// </summary>
    public async Task CheckInternetPackageIntegrityAsync(int examModuleId)
    {
        var internetPackageInfo = await GetByExamModuleAsync(examModuleId);
        var userErrorMessage = "Код ошибки 200. Ошибка активации ключа доступа к ЭМ. " +
                               "Файл интернет-пакета поврежден. Необходимо перейти на главную страницу и " +
                               "повторно загрузить интернет-пакет.";

        // A record with an empty hash is treated like a missing record, since there is no hash to
        // search for.
        if (internetPackageInfo == null || string.IsNullOrEmpty(internetPackageInfo.PackageHash))
        {
            _logger.LogInformation($"Данные об интернет-пакете для ExamModuleId {examModuleId} не найдены в БД.");
            throw new InvalidOperationException(userErrorMessage);
        }

        var targetHash = internetPackageInfo.PackageHash;
        var folder = _configurationService.FullPackagePath;

        if (!Directory.Exists(folder))
        {
            _logger.LogInformation($"Ошибка при проверке целостности пакета. Директория {folder} не существует.");
            throw new InvalidOperationException(userErrorMessage);
        }

        // The synchronous hashing loop runs on a thread-pool thread. It stops at the first file
        // whose hash matches, so the cost grows with the folder's size and file order.
        var found = await Task.Run(() =>
        {
            foreach (var file in Directory.GetFiles(folder, "*"))
                try
                {
                    // FileShare.Read lets other readers keep the file open while it is hashed.
                    using var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                    var currentHash = fs.GetMd5Hash();
                    // The comparison ignores case, so the same digest written in upper or lower
                    // case still matches.
                    if (string.Equals(currentHash, targetHash, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                catch (Exception ex)
                {
                    // An unreadable file is skipped with a warning, and the scan continues with
                    // the next file.
                    _logger.LogWarning($"Не удалось прочитать файл {file} при проверке целостности: {ex.Message}");
                }

            return false;
        });

        if (!found)
        {
            _logger.LogInformation($"Интернет-пакет {internetPackageInfo.FileName} ({targetHash}) не найден в папке {folder}.");
            throw new InvalidOperationException(userErrorMessage);
        }
    }

    /// <summary>
    /// Stores a package file and its record. Failures are returned as Success = false with the
    /// exception message instead of being thrown.
    /// </summary>
    public async Task<InternetPackageUploadResult> DownloadAsync(string fullFileName, bool force)
    {
        try
        {
            var hash = "";
            await using (var fs = new FileStream(fullFileName, FileMode.Open, FileAccess.Read))
            {
                hash = fs.GetMd5Hash();
            }

            var metadata = await _fullPackageService.ReadMetadataByPathAsync(fullFileName);
            if (metadata == null)
                throw new InvalidOperationException(
                    "Загрузка запрещена. Неправильный формат файла или интернет-пакет поврежден");
            // Everything from the lookup to the commit runs in one context callback. The mapped
            // DTO it returns becomes the result's InternetPackage.
            var internetPackage = await _repository.ExecuteAsync(async ctx =>
            {
                var existingIp = await ctx.InternetPackages.FirstOrDefaultAsync(p =>
                    p.SubjectCode == metadata.SubjectCode && p.ExamDate == metadata.ExamDate);

                // The subject must exist in the schedule catalog before anything else happens,
                // even when the same file is sent again.
                var subjects = await _scheduleManager.GetSubjectsAsync();
                var sub = subjects.FirstOrDefault(s => s.SubjectCode == metadata.SubjectCode);
                if (sub == null)
                    throw new InvalidOperationException($"В справочнике отсутствует предмет с кодом {metadata.SubjectCode}.");

                // When the hash matches the stored one, the existing record is returned unchanged
                // and no transaction opens. The file is only written back to storage if the
                // service reports it missing.
                if (string.Equals(hash, existingIp?.PackageHash))
                {
                    if (!_fullPackageService.FileExists(existingIp.PackageHash))
                        await _fullPackageService.SaveFileAsync(fullFileName);

                    return _mapper.Map<InternetPackage>(existingIp);
                }

                // Replacing a package with different contents requires force. Without it, the call
                // fails with a message naming the existing package.
                if (existingIp != null && !force)
                    throw new InvalidOperationException(
                        $"Интернет-пакет для экзамена {existingIp.SubjectCode:00} - {existingIp.SubjectName} на {existingIp.ExamDate:dd.MM.yyyy} уже загружен.");

                await using var tran = await ctx.Database.BeginTransactionAsync();

                try
                {
                    // The new record takes its subject name and types from the catalog entry and
                    // everything else from the metadata. KimCount is the number of KIM numbers in
                    // the metadata.
                    var iPack = new Entities.InternetPackage
                    {
                        RegionCode = metadata.RegionCode,
                        SubjectCode = metadata.SubjectCode,
                        SubjectName = sub.SubjectName,
                        SubjectType = sub.SubjectType,
                        BlankSetType = sub.BlankSetType,
                        ExamDate = metadata.ExamDate,
                        PackageHash = hash,
                        PackageCount = metadata.PackageCount,
                        KimCount = metadata.KimNumbers.Length,
                        IsReserve = metadata.IsReservePackage,
                        FileName = Path.GetFileName(fullFileName),
                        LoadDate = DateTime.Now
                    };

                    // This save runs before the exams are re-pointed, so the new row's generated
                    // Id is available in iPack.Id.
                    await ctx.AddAsync(iPack);
                    await ctx.SaveChangesAsync();

                    if (existingIp != null)
                    {
                        var affectedExams = await ctx.Exams
                            .Include(e => e.ExamModules)
                            .Where(e => e.InternetPackageId == existingIp.Id)
                            .ToListAsync();

                        // Each exam that used the old package is moved to the new one. Its modules
                        // then get their state and checklist adjusted.
                        foreach (var ep in affectedExams)
                        {
                            ep.InternetPackageId = iPack.Id;
                            foreach (var em in ep.ExamModules)
                            {
                                // Print_Run modules go back to Created. Given and Remote_Failure
                                // modules skip the rest of this loop body, so their state and
                                // checklist stay as they are. Modules in any other state keep
                                // their state but still have both checklist items cleared.
                                switch (em.ExamState)
                                {
                                    case ExamState.Print_Run:
                                        em.ExamState = ExamState.Created;
                                        break;
                                    case ExamState.Given:
                                    case ExamState.Remote_Failure:
                                        continue;
                                }

                                // Both package checks are marked as not passed, so the module has
                                // to validate the new package again.
                                await _checklistService.SetStatusAsync(em.Id,
                                    ChecklistItemType.INTERNET_PACKAGE_VALID, false);
                                await _checklistService.SetStatusAsync(em.Id,
                                    ChecklistItemType.CHECK_INTERNET_PACKAGE_PASSWORD, false);
                            }
                        }

                        // The old record is removed only after every exam has been moved off it.
                        ctx.InternetPackages.Remove(existingIp);
                    }

                    // The new file is stored before the commit. If storing it throws, the catch
                    // rolls back the new record and the exam changes.
                    await _fullPackageService.SaveFileAsync(fullFileName);

                    await ctx.SaveChangesAsync();
                    await tran.CommitAsync();

                    // The old file is deleted only after a successful commit. A failed delete is
                    // logged and does not undo the replacement.
                    if (existingIp != null)
                        await DeleteReplacedPackageFileAsync(existingIp.PackageHash);

                    return _mapper.Map<InternetPackage>(iPack);
                }
                catch (Exception ex)
                {
                    // After the rollback, the exception is rethrown to the outer catch, which
                    // turns it into a failed result.
                    await tran.RollbackAsync();
                    throw;
                }
            });

            return new InternetPackageUploadResult
            {
                InternetPackage = internetPackage,
                Success = true
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка загрузки интернет-пакета");
            return new InternetPackageUploadResult
            {
                Success = false,
                Reason = ex.Message
            };
        }
    }

    /// <summary>
    /// Uploads a package for one specific module. The package must match that module's exam date
    /// and subject, and no force flag or confirmation is involved.
    /// </summary>
    public async Task<InternetPackageUploadResult> UploadNewInternetPackageAsync(string fullFileName, int examModuleId)
    {
        try
        {
            var metadata = await _fullPackageService.ReadMetadataByPathAsync(fullFileName);
            // Unreadable metadata returns a failure directly, without going through the catch
            // block.
            if (metadata == null)
                return new InternetPackageUploadResult
                {
                    Success = false,
                    Reason = $"Загрузка запрещена. Неправильный формат файла или интернет-пакет поврежден"
                };

            var isShowCheckEM = _configurationService.ShowCheckEM;
            InternetPackage resultPackageDto = null;
            await _repository.ExecuteAsync(async ctx =>
            {
                var em = await ctx.ExamModules.Include(em => em.Exam)
                    .FirstOrDefaultAsync(em => em.Id == examModuleId);
                if (em == null)
                    throw new Exception("Модуль не найден");

                // Only the date parts are compared, so differing times of day still match.
                if (metadata.ExamDate.Date != em.Exam.ExamDate.Date)
                    throw new InvalidOperationException(
                        "Дата экзамена интернет-пакета не соответствует дате экзамена текущего модуля");

                if (metadata.SubjectCode != em.Exam.SubjectCode)
                    throw new InvalidOperationException(
                        "Предмет экзамена интернет-пакета не соответствует предмету текущего модуля");

                // Only the first station row is considered.
                var st = await ctx.Stations.FirstOrDefaultAsync();

                await using var tran = await ctx.Database.BeginTransactionAsync();

                try
                {
                    // When ShowCheckEM is set and a station row exists, the station's region is
                    // overwritten with the package's region. It is saved inside the transaction,
                    // so a later failure rolls it back.
                    if (isShowCheckEM && st != null)
                    {
                        st.RegionCode = (StationRegion)metadata.RegionCode;
                        ctx.Stations.Update(st);
                        await ctx.SaveChangesAsync();
                    }

                    string hash;
                    hash = "";
                    // Unlike the other upload paths, the hash is computed inside the transaction,
                    // so an unreadable file rolls back the station update.
                    await using (var fs = new FileStream(fullFileName, FileMode.Open, FileAccess.Read))
                    {
                        hash = fs.GetMd5Hash();
                    }

                    var existingPackage =
                        await ctx.InternetPackages.FirstOrDefaultAsync(p =>
                            p.SubjectCode == metadata.SubjectCode && p.ExamDate == metadata.ExamDate);

                    string oldHash = null;
                    if (existingPackage != null)
                    {
                        oldHash = existingPackage.PackageHash;
                        // The file is stored when its contents differ from the old one, or when
                        // storage does not yet hold a file for the new hash.
                        if (oldHash != hash || !_fullPackageService.FileExists(hash))
                            await _fullPackageService.SaveFileAsync(fullFileName);

                        // The existing record is updated in place and keeps its Id, so exams that
                        // point to it need no changes and no module states or checklist items are
                        // reset.
                        existingPackage.PackageHash = hash;
                        existingPackage.FileName = Path.GetFileName(fullFileName);
                        existingPackage.LoadDate = DateTime.Now;
                        ctx.InternetPackages.Update(existingPackage);
                    }
                    else
                    {
                        // With no existing record, the subject must exist in the catalog before
                        // the file is stored and a new record is built.
                        var subjects = await _scheduleManager.GetSubjectsAsync();
                        var sub = subjects.FirstOrDefault(s => s.SubjectCode == metadata.SubjectCode);
                        if (sub == null)
                            throw new InvalidOperationException($"В справочнике отсутствует предмет с кодом {metadata.SubjectCode}.");

                        await _fullPackageService.SaveFileAsync(fullFileName);

                        existingPackage = new Entities.InternetPackage
                        {
                            RegionCode = metadata.RegionCode,
                            SubjectCode = metadata.SubjectCode,
                            SubjectName = sub.SubjectName,
                            SubjectType = sub.SubjectType,
                            BlankSetType = sub.BlankSetType,
                            ExamDate = metadata.ExamDate,
                            PackageHash = hash,
                            PackageCount = metadata.PackageCount,
                            KimCount = metadata.KimNumbers.Length,
                            IsReserve = metadata.IsReservePackage,
                            FileName = Path.GetFileName(fullFileName),
                            LoadDate = DateTime.Now
                        };

                        await ctx.InternetPackages.AddAsync(existingPackage);
                    }

                    // A single save writes either the in-place update or the new row.
                    await ctx.SaveChangesAsync();
                    await tran.CommitAsync();
                    // The old file is deleted only when the hash actually changed. For example,
                    // with oldHash "x" and hash "x", nothing is deleted.
                    if (oldHash != null && oldHash != hash)
                        await DeleteReplacedPackageFileAsync(oldHash);
                    resultPackageDto = _mapper.Map<InternetPackage>(existingPackage);
                }
                catch (Exception ex)
                {
                    // The transaction error is logged here and rethrown, and the outer catch logs
                    // it again before returning a failure.
                    await tran.RollbackAsync();
                    _logger.LogError(ex, $"Ошибка при транзакции замены пакета");
                    throw;
                }
            });

            return new InternetPackageUploadResult
            {
                Success = true,
                InternetPackage = resultPackageDto
            };
        }
        catch (Exception ifp)
        {
            _logger.LogError(ifp, "Ошибка при загрузке интернет-пакета");
            return new InternetPackageUploadResult
            {
                Success = false,
                Reason = ifp.Message
            };
        }
    }

    /// <summary>
    /// Collects the package hashes of exams dated today or later that have at least one module not
    /// yet Given, and passes that set to DeleteOldPackage. The method returns the names that call
    /// reports, or an empty list if it throws.
    /// </summary>
    public async Task<List<string>> DeleteOldFullPackageAsync()
    {
        // This is today's local date at midnight, so exams dated earlier today still count as
        // today or later.
        var now = DateTime.Now.Date;
        var deletedNames = new List<string>();

        var packages = await _repository.ExecuteAsync(async ctx =>
        {
            // The date test sits inside Any, but it only depends on the exam, so an exam without
            // modules is never included. For example, an exam dated yesterday is excluded, and so
            // is an exam dated tomorrow whose modules are all Given.
            return await ctx.Exams
                .Where(e => e.ExamModules.Any(m => m.ExamState != ExamState.Given && e.ExamDate >= now))
                .Select(e => new FullPackageFile
                {
                    Md5Hash = e.InternetPackage.PackageHash
                })
                .Distinct()
                .ToListAsync();
        });

        try
        {
            deletedNames = _fullPackageService.DeleteOldPackage(packages);
        }
        catch (Exception er)
        {
            // The error is only logged, and the empty list created above is returned.
            _logger.LogError(er, "Ошибка при попытке удаления FullPackage");
        }

        return deletedNames;
    }

    /// <summary>
    /// Returns every module of every exam that shares this module's package, including the module
    /// itself.
    /// </summary>
    public async Task<List<Contracts.Models.ExamModule>> GetAffectedModulesByExamModuleAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var packageId = await ctx.ExamModules
                .Where(em => em.Id == examModuleId)
                .Select(em => em.Exam.InternetPackageId)
                .FirstOrDefaultAsync();

            // A package id of 0 returns an empty list without running the second query.
            if (packageId == 0) return new List<Contracts.Models.ExamModule>();

            var concernedModules = ctx.Exams
                .Where(e => e.InternetPackageId == packageId)
                .SelectMany(e => e.ExamModules);

            return await _mapper.ProjectTo<Contracts.Models.ExamModule>(concernedModules).ToListAsync();
        });
    }

    /// <summary>
    /// Deletes the file of a package that a committed replacement no longer points to; a failure is
    /// only logged, as the replacement already stands.
    /// </summary>
    private async Task DeleteReplacedPackageFileAsync(string packageHash)
    {
        try { await _fullPackageService.DeleteFileAsync(packageHash); }
        catch (Exception deleteEx) { _logger.LogWarning(deleteEx, "Не удалось удалить файл предыдущего интернет-пакета"); }
    }
}
