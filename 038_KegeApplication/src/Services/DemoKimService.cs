/*
 * Manages one demo KIM for an exam module. Creating it stores a KegeKim row, then unpacks the
 * source's attachment zip into the memory cache. Deleting it removes the row and those cache
 * entries. Structure reads combine the source's metadata with task rows from the database, writing
 * those rows on the first read and matching them by task number. Attachments are copied from the
 * cache into a dated working folder, checked against an expected MD5, and the folder is then
 * opened in the shell. CreateDemoKim must run before DownloadAttachment, because the two share
 * cache keys made of the "kege_tech_attachment_" prefix plus the zip entry's full name.
 */
using System.Diagnostics;
using AutoMapper;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Entities;
using Kege.Domain.Shared.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts.Pdf;

namespace Kege.Application.Services;

internal class DemoKimService : IDemoKimService
{
    /// <summary>
    /// This fixed number names the output files and the working subfolder for every demo
    /// attachment, whatever the KIM's own number is.
    /// </summary>
    private const string TechKimNumber = "0987654345";

    private readonly IRepository<Ef.KegeDbContext> _repository;
    private readonly IMapper _mapper;
    private readonly IDemoKimSource _demoKimSource;
    private readonly IWorkingDirectoryService _workingDirectoryService;
    private readonly IPdfBuilder _pdfBuilder;
    private readonly ExamManagement.Application.Contracts.Services.IExamModulesService _examModulesService;
    private readonly IFileSaver _fileSaver;
    private readonly ILogger<DemoKimService> _logger;
    private readonly ICacheScopeManager _cacheScopeManager;
    private readonly IMemoryCache _memoryCache;

    public DemoKimService(
        IRepository<Ef.KegeDbContext> repository,
        IMapper mapper,
        IDemoKimSource demoKimSource,
        IWorkingDirectoryService workingDirectoryService,
        IPdfBuilder pdfBuilder,
        ExamManagement.Application.Contracts.Services.IExamModulesService examModulesService,
        IFileSaver fileSaver,
        ILogger<DemoKimService> logger,
        ICacheScopeManager cacheScopeManager,
        IMemoryCache memoryCache
        )
    {
        _repository = repository;
        _mapper = mapper;
        _demoKimSource = demoKimSource;
        _workingDirectoryService = workingDirectoryService;
        _pdfBuilder = pdfBuilder;
        _examModulesService = examModulesService;
        _fileSaver = fileSaver;
        _logger = logger;
        _cacheScopeManager = cacheScopeManager;
        _memoryCache = memoryCache;
    }
    
    public async Task<KegeKimInfo> CreateDemoKim(int examModuleId)
    {
        var kimStructure = await _demoKimSource.GetKimInfo();
        // If the source returns no KIM info, the row is stored with null KIM and blank numbers.
        var kegeKim = new KegeKim
        {
            ExamModuleId = examModuleId,
            KimNumber = kimStructure?.Number,
            BrNumber = kimStructure?.Blank.Number,
            VariantNumber = 999,
            AgreementDate = null,
        };
        // Attachments are loaded only after SaveChangesAsync returns, so a failed insert leaves
        // the cache untouched.
        return await _repository.ExecuteAsync(async ctx =>
        {
            ctx.KegeKims.Add(kegeKim);
            await ctx.SaveChangesAsync();
            await LoadAttachmentsToMemory(examModuleId);
            return _mapper.Map<KegeKimInfo>(kegeKim);
        });
    }

    public async Task DeleteDemoKim(Guid kegeKimId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // The lookup is by primary key. An unknown id returns without touching the database or
            // the cache.
            var kegeKim = await ctx.KegeKims.FindAsync(kegeKimId);
            if (kegeKim is null)
            {
                return;
            }
            ctx.KegeKims.Remove(kegeKim);
            
            // Cache entries are removed before the deletion is saved, so if SaveChangesAsync fails
            // the row remains but its attachments are already gone from memory.
            await UnloadAttachments();
            
            await ctx.SaveChangesAsync();
        });
    }

    public async Task<KegeFile> GetKimPdf(string kimNumber, bool isOvz)
    {
        // The same file is read whatever kimNumber is passed. kimNumber is used only as the
        // watermark text.
        var pdfContent = await _demoKimSource.GetFileAsync("999.pdf");
        if (pdfContent is null)
            throw new InvalidOperationException("В оперативной памяти нет документа");

        _pdfBuilder.Load(pdfContent);
        // When isOvz is true the watermark step is skipped and the PDF goes out exactly as loaded.
        if (!isOvz)
            _pdfBuilder.AddKegeWaterMark(kimNumber);

        return new KegeFile
        {
            Data = _pdfBuilder.ToByteArray()
        };
    }

    public async Task<KegeKimStructure> GetKimStructure(Guid kegeKimId)
    {
        // Tasks come back ordered by number, with their answers ordered by row and then column.
        var kegeKim = await GetDemoKimAsync(kegeKimId);
        if (kegeKim is null)
            throw new InvalidOperationException("В БД нет записей о КИМ");

        var kimStructure = await ReadKimStructure(kegeKim.ExamModuleId, kegeKim.KimNumber);
        if (kimStructure is null)
            throw new InvalidOperationException("В оперативной памяти нет КИМ");

        // On the first call the KIM has no task rows, so they are built from the source's
        // questions and saved. Later calls reuse the stored rows along with their answers.
        var kegeTasks = kegeKim.KegeTasks.Any() ? kegeKim.KegeTasks.ToList() : await SaveKimTasksToDb(kegeKimId, kimStructure.Questions);
        kimStructure.Questions = MergeTasks(kegeTasks, kimStructure.Questions);
        return kimStructure;
    }

    public async Task<List<KegeTaskStructure>> GetTasksByKimId(Guid kegeKimId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var demoKim = await GetDemoKimAsync(kegeKimId);
            if (demoKim is null)
                throw new InvalidOperationException("В БД нет записей о КИМ");
            var kegeKimStructure = await ReadKimStructure(demoKim.ExamModuleId, demoKim.KimNumber);
            // Missing task rows are not created here. Before GetKimStructure has run, the
            // structures come back without Id or answer values.
            return MergeTasks(demoKim.KegeTasks.ToList(), kegeKimStructure.Questions); 
        });
    }

    public async Task DownloadAttachment(int examModuleId, string fileName, string file, string fileHash)
    {
        // The cache key uses the file argument, the zip entry name, while fileName only names the
        // output file and the error message.
        if (!_memoryCache.TryGetValue($"kege_tech_attachment_{file}", out byte[] fileData))
        {
            var error = $"Вложение не найдено: {fileName}";
            _logger.LogError(error);
            throw new InvalidOperationException(error);
        }

        var workingDirPath = await GetWorkingDirectoryPath(examModuleId);
        // For fileName "a.txt" this gives "KIM_0987654345_a.txt" inside the working folder.
        var outputPath = Path.Combine(workingDirPath, $"KIM_{TechKimNumber}_{fileName}");
        // A file that already exists is neither rewritten nor re-hashed. The hash check happens
        // only on the first write.
        if (!File.Exists(outputPath))
        {
            // The hash returned by Save is compared to fileHash by exact string equality. On a
            // mismatch the file is deleted so that a later call writes it again.
            var md5Hash = _fileSaver.Save(outputPath, fileData);
            if (md5Hash != fileHash)
            {
                File.Delete(outputPath);
                var error = $"Хэш файла не соответствует хэшу из КИМ: {fileName}, md5 файла {md5Hash}, md5 из КИМ {fileHash}, место сохранения {outputPath}";
                _logger.LogError(error);
                throw new InvalidOperationException(error);
            }
        }

        // Запустить Проводник Windows и открыть директорию файла
        try
        {
            // UseShellExecute lets a directory path open in the default shell handler. A
            // Win32Exception is only logged as a warning, so the download still completes.
            Process.Start(new ProcessStartInfo()
            {
                FileName = workingDirPath,
                UseShellExecute = true
            });
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            _logger.LogWarning($"Не удалось открыть папку {workingDirPath}: {e.Message}");
        }
    }

    public async Task DeleteWorkingDirectory(int examModuleId)
    {
        // This is the same dated TECH_KIM folder that DownloadAttachment writes into. If it is
        // missing, nothing happens.
        var workingDirPath = await GetWorkingDirectoryPath(examModuleId);
        try
        {
            if (Directory.Exists(workingDirPath))
                Directory.Delete(workingDirPath, true);
        }
        catch
        {
            // Any failure, whatever its type, is replaced by this IOException, and the original
            // exception is not kept.
            throw new IOException("Не удалось удалить файлы в рабочей папке экзамена. Выполните удаление вручную");
        }
    }

    private async Task UnloadAttachments()
    {
        // The zip is read again only to learn the entry names. If the source no longer has it, no
        // cache entries are removed.
        var attachmentsData = await _demoKimSource.GetFileAsync("TechKim.zip");
        if (attachmentsData is null)
        {
            return;
        }

        using var archive = new System.IO.Compression.ZipArchive(new MemoryStream(attachmentsData), System.IO.Compression.ZipArchiveMode.Read);
        foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
        {
            // This must match the key format in LoadAttachmentsToMemory, or the entries stay in
            // the cache.
            var cacheEntryName = $"kege_tech_attachment_{entry.FullName}";
            _memoryCache.Remove(cacheEntryName);
        }
    }

    private async Task<KegeKimStructure> ReadKimStructure(int examModuleId, string kimNumber)
    {
        // The structure comes from the source's metadata, mapped by AutoMapper into
        // KegeKimStructure.
        var kimStructure = await _demoKimSource.GetKimMetadata();
        return _mapper.Map<KegeKimStructure>(kimStructure);
    }

    private async Task<List<KegeTask>> SaveKimTasksToDb(Guid kegeKimId, List<KegeTaskStructure> tasks)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Each question becomes one KegeTask, with its answer structure copied field by field
            // from AnswerProperty. No answer rows are created here.
            var kegeTasks = tasks.Select(t => new KegeTask
            {
                KegeKimId = kegeKimId,
                Number = t.Number,
                Label = t.Label,
                PdfPageNumber = t.PDFPageNumber,
                AnswerStructure = new KegeAnswerStructure
                {
                    AnswerType = t.AnswerProperty.AnswerType,
                    Length = t.AnswerProperty.Length,
                    ValidationAnswerType = t.AnswerProperty.ValidationAnswerType,
                    TableAnswWidth = t.AnswerProperty.TableAnswWidth,
                    TableAnswHeight = t.AnswerProperty.TableAnswHeight,
                }
            }).ToList();
            
            // All tasks are inserted and saved together in one SaveChangesAsync call.
            ctx.KegeTasks.AddRange(kegeTasks);
            await ctx.SaveChangesAsync();
            return kegeTasks;
        });
    }
    
    private async Task<KegeKim?> GetDemoKimAsync(Guid kegeKimId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // AsNoTracking returns a detached entity, so the reordering below changes only the
            // in-memory collections and is never saved.
            var kim = await ctx.KegeKims
                .AsNoTracking()
                .Include(k => k.KegeTasks)
                .ThenInclude(k => k.KegeAnswers)
                .FirstOrDefaultAsync(k => k.Id == kegeKimId);

            if (kim is not null)
            {
                // Tasks are sorted by ascending number, and each task's answers by row and then
                // column.
                kim.KegeTasks = kim.KegeTasks.OrderBy(t => t.Number).ToList();
                foreach (var task in kim.KegeTasks)
                {
                    task.KegeAnswers = task.KegeAnswers.OrderBy(a => a.Row).ThenBy(a => a.Column).ToList();
                }
            }

            return kim;
        });
    }
    
    private List<KegeTaskStructure> MergeTasks(List<KegeTask> kegeTasks, List<KegeTaskStructure> kegeTaskStructures)
    {
        // ToDictionary throws if two tasks share a Number. Structures with no matching task keep
        // their existing values.
        var kegeTaskStructureByNumber = kegeTasks.ToDictionary(t => t.Number);
        foreach (var kegeTaskStructure in kegeTaskStructures)
        {
            if (!kegeTaskStructureByNumber.TryGetValue(kegeTaskStructure.Number, out var associatedTask))
                continue;

            kegeTaskStructure.Id = associatedTask.Id;
            // The structures are changed in place, and the same list is returned.
            kegeTaskStructure.AnswerValue =
                _mapper.Map<List<KegeAnswerValue>>(associatedTask.KegeAnswers.ToList());
        }

        return kegeTaskStructures;
    }

    private async Task<string> GetWorkingDirectoryPath(int examModuleId)
    {
        // The module must exist because its ExamDate names the dated subfolder, written in
        // yyyy.MM.dd format.
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        if (examModule is null)
        {
            throw new InvalidOperationException("Модуль не найден");
        }
        
        // The root is fetched without a module id, so modules on the same exam date resolve to the
        // same folder.
        PathResponse? pathResponse = await _workingDirectoryService.GetWorkingDirectoryAsync();
        if (pathResponse is null)
        {
            throw new InvalidOperationException("Рабочая папка модуля не найдена");
        }
            
        return Path.Combine(pathResponse.Path, examModule.ExamDate.ToString("yyyy.MM.dd"), $"TECH_KIM_{TechKimNumber}");
    }
    
    private async Task LoadAttachmentsToMemory(int examModuleId)
    {
        var attachmentsData = await _demoKimSource.GetFileAsync("TechKim.zip");
        if (attachmentsData is null)
        {
            return;
        }
        using var archive = new System.IO.Compression.ZipArchive(new MemoryStream(attachmentsData), System.IO.Compression.ZipArchiveMode.Read);
        // One set of options, built from a scope name containing the module id, is shared by every
        // entry from this zip.
        var cacheOptions = _cacheScopeManager.CreateOptions($"examModuleId:{examModuleId}");
        foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
        {
            // Each entry is read fully into a byte array. Keys do not include the module id, so
            // loading again overwrites the same entries.
            await using var stream = entry.Open();
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            var data = ms.ToArray();
            var cacheEntryName = $"kege_tech_attachment_{entry.FullName}";
            _memoryCache.Set(cacheEntryName, data, cacheOptions);
        }
    }
}
