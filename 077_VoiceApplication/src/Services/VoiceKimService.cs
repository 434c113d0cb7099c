/*
 * Runs the voice-exam back end for one exam module. It loads KIM packages into the KIM reader and
 * finds or creates a VoiceKim database row for each KIM. It stores each spoken answer as an
 * encoded WebM file plus an OGG file and hands recordings, PDFs, audio prompts and text resources
 * back to callers. A recording arrives either whole through SaveRecordAsync, or in chunks that are
 * written to a temp folder and joined when the last chunk arrives. The static semaphore makes the
 * save and explicit-conversion paths run one at a time across all instances. ReadKimStructure must
 * run before GetKimPdf or GetKimAudio can return anything, because only it fills the memory cache
 * they read.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Diagnostics;
using AutoMapper;
using BarCodesUtils;
using ExamManagement.Application.Contracts.Services;
using FullPackage.Domain.Shared.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;
using Kim.Crypto.Interfaces.Exceptions;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Models.Kim;
using Voice.Application.Contracts.Models.TextRes;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Entities;
using Voice.Domain.Shared.Services;
using Voice.Ef;
using Kim.ValidationMessage;
using KimAudio = Voice.Domain.Shared.Models.Kim.KimAudio;
using VoiceRecord = Voice.Application.Contracts.Models.VoiceRecord;
using Task = System.Threading.Tasks.Task;

namespace Voice.Application.Services;

/// <inheritdoc cref="IVoiceKimService" />
internal class VoiceKimService : IVoiceKimService
{
    //Методы сервиса асинхронные, но чтение КИМ, работу с БД необходимо выполнять последовательно. Поэтому блокировка.
    static readonly SemaphoreSlim _dbSemaphore = new(1, 1);
    private readonly IAudioDecoder _audioDecoder;
    private readonly IAudioEncoder _audioEncoder;
    /// <summary>
    /// Creates cache options bound to the "examModuleId:{id}" scope, so UnloadInternetPackage can
    /// drop every entry stored with those options in one call.
    /// </summary>
    private readonly ICacheScopeManager _cacheScopeManager;
    private readonly IConfigurationService _configurationService;
    private readonly IFileSaver _fileSaver;
    private readonly IFullPackageService _fullPackageService;
    private readonly IInternetPackageService _internetPackageService;
    /// <summary>
    /// Keeps the loaded KIMs in memory; FindKim, IsKimLoaded and ReadKim all answer from what
    /// LoadInternetPackageAsync put there.
    /// </summary>
    private readonly IKimReader _kimReader;
    private readonly ILogger<VoiceKimService> _logger;
    private readonly IMapper _mapper;
    /// <summary>
    /// Holds three kinds of entries under string keys: the "systemIdentity_{id}" value read at
    /// load, the KIM PDF bytes and one KimAudio per audio file.
    /// </summary>
    private readonly IMemoryCache _memoryCache;
    private readonly IRepository<VoiceDbContext> _repository;
    private readonly ISoundAccompanimentSource _soundAccompanimentSource;
    private readonly ITechKimReader _techKimReader;
    private readonly ITextResourceSource _textResourceSource;

    /// <summary>
    /// Dependencies are only stored here; no loading or I/O happens until a method is called.
    /// </summary>
    public VoiceKimService(IInternetPackageService internetPackageService, IFullPackageService fullPackageService,
        ITechKimReader techKimReader, IKimReader kimReader, IRepository<VoiceDbContext> repository,
        ISoundAccompanimentSource soundAccompanimentSource, ITextResourceSource textResourceSource,
        IAudioEncoder audioEncoder, IAudioDecoder audioDecoder, ICacheScopeManager cacheScopeManager,
        IMemoryCache memoryCache, IMapper mapper, ILogger<VoiceKimService> logger,
        IConfigurationService configurationService, IFileSaver fileSaver)
    {
        _internetPackageService = internetPackageService;
        _fullPackageService = fullPackageService;
        _techKimReader = techKimReader;
        _kimReader = kimReader;
        _repository = repository;
        _soundAccompanimentSource = soundAccompanimentSource;
        _textResourceSource = textResourceSource;
        _audioEncoder = audioEncoder;
        _audioDecoder = audioDecoder;
        _cacheScopeManager = cacheScopeManager;
        _memoryCache = memoryCache;
        _mapper = mapper;
        _logger = logger;
        _configurationService = configurationService;
        _fileSaver = fileSaver;
    }

    /// <summary>
    /// Asks the reader directly, with no database lookup, so the answer reflects only the in-memory
    /// state.
    /// </summary>
    public bool IsKimLoaded(int examModuleId)
    {
        return _kimReader.IsKimLoaded(examModuleId);
    }

    /// <inheritdoc />
    public async Task LoadInternetPackageAsync(int examModuleId)
    {
        // A CryptoServiceException thrown anywhere in this block is logged and replaced by a plain
        // Exception carrying validation message 301. Any other exception reaches the caller
        // unchanged.
        try
        {
            // The early return makes repeated calls cheap and stops a second load into the reader.
            if (_kimReader.IsKimLoaded(examModuleId))
                return;

            // A null here means no internet package is registered for the module, and loading
            // stops with an error.
            var internetPackage = await _internetPackageService.GetByExamModuleAsync(examModuleId);

            if (internetPackage == null) throw new InvalidOperationException("Интернет-пакет не загружен");

            var kimPackages =
                await _fullPackageService.ReadFullPackageAsync(internetPackage.PackageHash,
                    Kim.Entities.Packages.PackageType.Internet);

            // This class never writes the systemIdentity key, so it must already be in the memory
            // cache when this runs. The package is read before this check, so a missing key is
            // only reported after that read.
            if (!_memoryCache.TryGetValue($"systemIdentity_{examModuleId}", out int systemIdentity))
                throw new InvalidOperationException("Ключ доступа к ЭМ не активирован.");

            _kimReader.LoadKimsToMemory(kimPackages, systemIdentity, examModuleId);
        }
        catch (CryptoServiceException ex)
        {
            _logger.LogError(ex.ToString());
            // Only the log keeps the crypto exception's details; the caller sees just the message
            // text for code 301.
            throw new Exception(KimValidatorMessage.GetByCode(301).ToString());
        }
    }

    /// <inheritdoc />
    public void UnloadInternetPackage(int examModuleId)
    {
        // Drops every cache entry stored with this module's scope options, including the PDF and
        // audio entries that ReadKimStructure put there.
        _cacheScopeManager.Invalidate($"examModuleId:{examModuleId}");
    }

    /// <inheritdoc />
    public async Task<VoiceKimInfo> AddOrGetTechKimAsync(int examModuleId)
    {
        // The technical KIM uses the literal "tech_kim" as both registration and KIM number, with
        // variant 0. The lookup and the create both run in one repository call.
        var voiceKim = await _repository.ExecuteAsync(async ctx =>
        {
            var kim = await GetVoiceKimAsync(ctx, examModuleId, "tech_kim");

            if (kim is null)
                kim = await CreateVoiceKimAsync(ctx, examModuleId, "tech_kim", "tech_kim", 0);

            return kim;
        });

        return _mapper.Map<VoiceKimInfo>(voiceKim);
    }

    /// <inheritdoc />
    public async Task<VoiceKimInfo> FindKimAsync(int examModuleId, string regNumber)
    {
        // проверка контрольной суммы штрихкода БР
        if (!regNumber.IsValidEan13())
        {
            // The EAN-13 checksum test rejects mistyped numbers before any lookup in the loaded
            // KIMs or the database.
            _logger.LogInformation("Введён некорректный номер БР " + regNumber);

            var resultMessageBuilder = new StringBuilder();
            resultMessageBuilder.AppendLine("Введён некорректный номер бланка регистрации");
            resultMessageBuilder.AppendLine("<br>Проверьте правильность введённого номера и повторите<br>попытку");
            throw new InvalidOperationException(resultMessageBuilder.ToString());
        }

        // Null means the registration number is not among the KIMs the reader holds for this
        // module.
        var kimInfo = _kimReader.FindKim(examModuleId, regNumber);

        if (kimInfo is null)
        {
            var resultMessageBuilder = new StringBuilder();
            resultMessageBuilder.AppendLine("Введённый номер бланка регистрации не найден");
            resultMessageBuilder.AppendLine(
                "<br>Проверьте правильность введённого номера и повторите попытку.");
            resultMessageBuilder.AppendLine(
                "Если Вы уверены, что номер введён верно, сообщите об этом организатору в аудитории");

            throw new InvalidOperationException(resultMessageBuilder.ToString());
        }

        var voiceKim = await _repository.ExecuteAsync(async ctx =>
        {
            // The row is keyed by KIM number, not by registration number; the registration number
            // is only stored as BrNumber when the row is created.
            var kim = await GetVoiceKimAsync(ctx, examModuleId, kimInfo.KimNumber);

            if (kim is null)
                kim = await CreateVoiceKimAsync(ctx, examModuleId, kimInfo.RegNumber, kimInfo.KimNumber,
                    kimInfo.Variant);

            return kim;
        });

        // Once SetBeginExamDateTimeAsync has stamped the row, every later lookup with this
        // registration number is refused. A new row is never created for it, because the existing
        // one is found by KIM number.
        if (voiceKim.BeginExamDateTime != null)
            throw new InvalidOperationException("По БР №" + regNumber + " экзамен уже был завершен");

        return _mapper.Map<VoiceKimInfo>(voiceKim);
    }

    /// <inheritdoc />
    public bool HasWav(int examModuleId, string regNumber)
    {
        // Unlike FindKimAsync, no checksum or null check comes first here, so the number must be
        // one that FindKim already knows for this module.
        return _kimReader.FindKim(examModuleId, regNumber).HasWav;
    }

    /// <inheritdoc />
    public async Task SetSpeakerVolumeAsync(int examModuleId, string kimNumber, float speakerVolume)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // GetVoiceKimAsync returns null when no row exists, so the row must first be created
            // by FindKimAsync or AddOrGetTechKimAsync.
            var voiceKim = await GetVoiceKimAsync(ctx, examModuleId, kimNumber);
            voiceKim.SpeakerVolume = speakerVolume;
            await ctx.SaveChangesAsync();
        });
    }

    /// <inheritdoc />
    public async Task<float> GetSpeakerVolumeAsync(int examModuleId, string kimNumber)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var kim = await ctx.VoiceKims
                .FirstOrDefaultAsync(k => k.ExamModuleId == examModuleId && k.KimNumber == kimNumber);
            // A missing row gives the default volume of 0.3 instead of an error.
            return kim?.SpeakerVolume ?? 0.3f;
        });
    }

    /// <inheritdoc />
    public async Task SetBackgroundMelodySettingsAsync(int examModuleId, string kimNumber,
        BackgroundMelodySettings bgMelodySettings)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var voiceKim = await GetVoiceKimAsync(ctx, examModuleId, kimNumber);
            voiceKim.BackgroundMelodyFileName = bgMelodySettings.FileName;
            voiceKim.BackgroundMelodyVolume = bgMelodySettings.Volume;
            await ctx.SaveChangesAsync();
        });
    }

    /// <inheritdoc />
    public async Task<BackgroundMelodySettings> GetBackgroundMelodySettingsAsync(int examModuleId, string kimNumber)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var kim = await ctx.VoiceKims
                .FirstOrDefaultAsync(k => k.ExamModuleId == examModuleId && k.KimNumber == kimNumber);
            // The fallback gives default settings when the mapper returns null, as it does for a
            // missing row.
            return _mapper.Map<BackgroundMelodySettings>(kim) ?? new BackgroundMelodySettings();
        });
    }

    /// <inheritdoc />
    public async Task SaveRecordAsync(int examModuleId, string kimNumber, VoiceRecord record)
    {
        // Waits on the semaphore shared with SaveRecordChunkAsync and ConvertAndSaveToOggAsync, so
        // only one of these save or convert operations touches the database at a time.
        await _dbSemaphore.WaitAsync();
        try
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                // The transaction covers the removal of the old record and the writing of both new
                // files, so a failure at any step leaves the previous answer in place.
                var tran = await ctx.Database.BeginTransactionAsync();

                try
                {
                    var voiceKim = await GetVoiceKimAsync(ctx, examModuleId, kimNumber);

                    var oldRecord = await ctx.VoiceRecords
                        .Include(r => r.Files)
                        .Where(r => r.VoiceKimId == voiceKim.Id && r.TaskNumber == record.TaskNumber)
                        .FirstOrDefaultAsync();

                    // Only one record is kept per KIM and task number, so a new take first deletes
                    // the old record and its files.
                    if (oldRecord != null)
                    {
                        ctx.VoiceFiles.RemoveRange(oldRecord.Files);
                        ctx.VoiceRecords.Remove(oldRecord);

                        await ctx.SaveChangesAsync();

                        _logger.LogInformation($"Предыдущая запись номера КИМ {kimNumber} была удалена.");
                    }

                    // The record is saved before its files so that rec.Id is set when the WebmFile
                    // refers to it.
                    var rec = _mapper.Map<Domain.Shared.Entities.VoiceRecord>(record);
                    rec.VoiceKimId = voiceKim.Id;
                    rec.CreateDate = DateTime.Now;
                    await ctx.VoiceRecords.AddAsync(rec);
                    await ctx.SaveChangesAsync();

                    // The raw upload is passed through Encode before storage, and GetRecordAsync
                    // reverses this with Decode when it reads the file back.
                    var webmFile = new WebmFile
                    {
                        VoiceRecordId = rec.Id,
                        Data = _audioEncoder.Encode(record.File)
                    };

                    rec.Files.Add(webmFile);

                    await ctx.SaveChangesAsync();

                    //Конвертация webm в ogg. Ошибка логируется и пробрасывается.
                    byte[] ogg;
                    try
                    {
                        // Duration and size are computed only for the log lines around the
                        // conversion.
                        int duration = (int)(record.EndTime - record.StartTime).TotalMilliseconds;
                        int size = record.File.Length;
                        var fileInfo = $"{kimNumber}_{record.TaskNumber}";
                        _logger.LogInformation($"Начало конвертации записи. id: {rec.Id}, КИМ: {kimNumber}, Задание: {record.TaskNumber}. " +
                            $"Длительность: {duration} мс, Размер: {size} байт, Файл: {fileInfo}.webm");

                        // The conversion takes the raw upload, not the encoded bytes stored just
                        // above.
                        ogg = _audioEncoder.ConvertWebmToOgg(record.File);

                        _logger.LogInformation($"Конвертация завершена. id: {rec.Id}, КИМ: {kimNumber}, Задание: {record.TaskNumber}. " +
                            $"Длительность: {duration} мс, Размер: {ogg.Length} байт, Файл: {fileInfo}.ogg");
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e,
                            $"Произошла ошибка при конвертации записи номера номера КИМ {kimNumber}.");
                        throw new InvalidOperationException(
                            $"Произошла ошибка при конвертации записи номера номера КИМ {kimNumber}", e);
                    }

                    // The OGG file is encoded the same way as the WebM file, so both formats are
                    // stored in one format and read back through Decode.
                    var oggFile = new OggFile
                    {
                        VoiceRecordId = rec.Id,
                        Data = _audioEncoder.Encode(ogg)
                    };

                    ctx.VoiceFiles.Add(oggFile);

                    await ctx.SaveChangesAsync();

                    // Commit happens only after both files are saved; until then a rollback
                    // removes the new record, its files and the deletion of the old take.
                    await tran.CommitAsync();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Ошибка при сохранении записи. Изменения отклонены.");

                    // Every failure ends here, including the wrapped conversion error, so the
                    // caller always gets the generic save message and the cause appears only in
                    // the log.
                    await tran.RollbackAsync();

                    // Пробрасывается в контроллеру для информирования клиента. Тот выведет сообщение об ошибке. 
                    throw new InvalidOperationException(
                        $"Произошла ошибка при сохранении записи номера номера КИМ {kimNumber}");
                }
            });
        }
        finally
        {
            // The release sits in finally, so a failed save does not leave the semaphore held and
            // block all later saves.
            _dbSemaphore.Release();
        }
    }

    /// <inheritdoc />
    public async Task SaveRecordChunkAsync(int examModuleId, string kimNumber, bool isLastChunk, VoiceRecord record)
    {
        // Папка для хранения чанков
        var chunksFolder = GetChunksFolder(Path.Combine(_configurationService.FullPackagePath, "TempChunks"),
            record.FileName);

        // Запись чанка во временный файл
        WriteAudioChunkToFile(chunksFolder, record);

        // Проверка, что это последний чанк, если нет - выходим
        if (!isLastChunk)
            return;

        // Chunks that are not the last one are written without the semaphore; only joining them
        // and writing to the database is serialised.
        await _dbSemaphore.WaitAsync();

        try
        {
            // Собираем все чанки
            string[] chunkFiles = Directory.GetFiles(chunksFolder, "*.part");

            // Проверяем, что все индексы есть и по порядку
            CheckChunkIndicesOrder(chunkFiles, examModuleId, kimNumber, record.TaskNumber);

            // Читаем чанки по порядку, объединяем в один WebM
            byte[] recordData = await CombineChunksAsync(chunkFiles);

            // Кодируем WebM
            byte[] encodedRecord = _audioEncoder.Encode(recordData);

            // Сохраняем в БД
            await SaveWebmToDatabaseAsync(examModuleId, kimNumber, record, encodedRecord,
                recordData.Length);
        }
        catch (Exception e)
        {
            // The plain throw passes the original exception and its stack trace on to the caller
            // after logging.
            _logger.LogError(e, "Произошла ошибка при чтении или сохранении файла " + record.FileName + " в БД.");
            throw;
        }
        finally
        {
            // Очищаем временную папку
            CleanupChunksFolder(chunksFolder);
            // Cleanup runs on success and on failure, so a failed join throws away every chunk and
            // the whole recording has to be sent again. Only WebM is stored on this path; OGG is
            // made later by GetRecordAsync or ConvertAndSaveToOggAsync.
            _dbSemaphore.Release();
        }
    }

    /// <inheritdoc />
    public async Task<List<VoiceKimRecord>> GetRecordsAsync(int examModuleId, string kimNumber,
        bool answersOnly = false)
    {
        // With answersOnly false the RecordType filter is always true, so records of every type
        // are returned. The duration is computed inside the query.
        return await _repository.ExecuteAsync(async ctx =>
        {
            var records = await ctx.VoiceRecords
                .Where(r => r.VoiceKim.ExamModuleId == examModuleId)
                .Where(r => r.VoiceKim.KimNumber == kimNumber)
                .Where(r => !answersOnly || r.RecordType == Domain.Shared.Enums.RecordType.Answer)
                .Select(r => new VoiceKimRecord
                {
                    Id = r.Id,
                    TaskNumber = r.TaskNumber,
                    Duration = (int)(r.EndTime - r.StartTime).TotalMilliseconds
                }).ToListAsync();

            return records;
        });
    }

    /// <inheritdoc />
    public async Task<VoiceKimRecord> GetKimNumberRecordInfoAsync(int examModuleId, string kimNumber)
    {
        // Returns only the first record of type KimNumber for this KIM, or null when there is
        // none.
        return await _repository.ExecuteAsync(async ctx =>
        {
            var records = await ctx.VoiceRecords
                .Where(r => r.VoiceKim.ExamModuleId == examModuleId)
                .Where(r => r.VoiceKim.KimNumber == kimNumber)
                .Where(r => r.RecordType == Domain.Shared.Enums.RecordType.KimNumber)
                .Select(r => new VoiceKimRecord
                {
                    Id = r.Id,
                    TaskNumber = r.TaskNumber,
                    Duration = (int)(r.EndTime - r.StartTime).TotalMilliseconds
                }).FirstOrDefaultAsync();

            return records;
        });
    }

    /// <inheritdoc />
    public async Task<Shared.Application.Contracts.Models.File> GetKimNumberAsync(int examModuleId, string kimNumber)
    {
        // Here the KIM-number recording is picked by TaskNumber 0 among all records, not by
        // RecordType. The file is then loaded by a second repository call through GetRecordAsync.
        var kimNumberRecord = (await GetRecordsAsync(examModuleId, kimNumber)).FirstOrDefault(r => r.TaskNumber == 0);
        if (kimNumberRecord is null)
        {
            _logger.LogWarning($"Запись с номером КИМ для модуля {examModuleId} не найдена.");
            return null;
        }

        return await GetRecordAsync(kimNumberRecord.Id);
    }

    /// <inheritdoc />
    public async Task<bool> HasTechKimRecordsAsync(int examModuleId)
    {
        // True as soon as any record exists under the "tech_kim" row of this module.
        return await _repository.ExecuteAsync(ctx => ctx.VoiceRecords
            .Where(r => r.VoiceKim.ExamModuleId == examModuleId)
            .Where(r => r.VoiceKim.KimNumber == "tech_kim")
            .AnyAsync());
    }

    /// <inheritdoc />
    public async Task<Shared.Application.Contracts.Models.File> GetRecordAsync(Guid recordId)
    {
        // Runs without the semaphore; a record that has only WebM is converted and saved to OGG
        // inside this call.
        return await _repository.ExecuteAsync(async ctx =>
        {
            var record = await ctx.VoiceRecords
                .Include(r => r.VoiceKim)
                .Include(r => r.Files)
                .FirstOrDefaultAsync(r => r.Id == recordId);
            // Null is returned here for an unknown id, and below when the record has neither
            // format or when conversion fails.
            if (record == null) return null;

            var ogassFile = await EnsureOggFileAsync(ctx, recordId, record.Files.ToList());
            if (ogassFile == null) return null;

            // The returned data is decoded, so the caller gets plain OGG bytes named
            // "{kim}_{task}.ogg".
            return CreateFileResponse(ogassFile, record.VoiceKim.KimNumber, record.TaskNumber);
        });
    }

    /// <inheritdoc/>
    public async Task ConvertAndSaveToOggAsync(Guid recordId)
    {
        // Shares the semaphore with the save paths, so this conversion never overlaps a recording
        // being saved.
        await _dbSemaphore.WaitAsync();
        try
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                // Repeated calls are harmless: once an OGG exists for the record, nothing is done.
                bool hasOgg = await ctx.VoiceFiles.OfType<OggFile>()
                    .AnyAsync(f => f.VoiceRecordId == recordId);
                if (hasOgg) return;

                var webm = await ctx.VoiceFiles.OfType<WebmFile>().FirstOrDefaultAsync(f => f.VoiceRecordId == recordId);
                // This exception is caught below and passed on as a "Database Error" like every
                // other failure here.
                if (webm == null) throw new Exception("Исходный WebM файл не найден");

                //Конвертируем байты в OGG и сохраняем
                byte[] recordData = _audioDecoder.Decode(webm.Data);
                byte[] ogg = _audioEncoder.ConvertWebmToOgg(recordData);
                byte[] encoded = _audioEncoder.Encode(ogg);

                var newFile = new OggFile { VoiceRecordId = recordId, Data = encoded };
                await ctx.VoiceFiles.AddAsync(newFile);
                await ctx.SaveChangesAsync();

                _logger.LogInformation($"Запись {recordId} успешно конвертирована в OGG");
            });
        }
        catch (Exception e)
        {
            // The inner exception's message is preferred when there is one. The new exception does
            // not carry the original as its inner exception, so only the log keeps the text.
            var msg = e.InnerException?.Message ?? e.Message;
            _logger.LogError($"КРИТИЧЕСКАЯ ОШИБКА БД: {msg}");
            throw new Exception($"Database Error: {msg}");
        }
        finally
        {
            _dbSemaphore.Release();
        }
    }

    /// <inheritdoc />
    public VoiceKimStructure ReadKimStructure(int examModuleId, string kimNumber)
    {
        //Чтение КИМ
        var kim = kimNumber == "tech_kim"
            ? _techKimReader.ReadKim(examModuleId)
            : _kimReader.ReadKim(examModuleId, kimNumber);

        var result = _mapper.Map<VoiceKimStructure>(kim);

        //Сохранение PDF в кэш
        var options = _cacheScopeManager.CreateOptions($"examModuleId:{examModuleId}");
        // The key "voice_{module}_{kim}" matches the one GetKimPdf builds, so the PDF is only
        // available after this method has run for the same pair.
        _memoryCache.Set($"voice_{examModuleId}_{kimNumber}", kim.Pdf, options);
        //Сохранение аудио в кэш
        kim.KimAudio.ForEach(a =>
            _memoryCache.Set($"voice_audio_{examModuleId}_{kimNumber}_{a.Name}", a, options));

        return result;
    }

    /// <inheritdoc />
    public Shared.Application.Contracts.Models.File GetKimPdf(int examModuleId, string kimNumber)
    {
        var key = $"voice_{examModuleId}_{kimNumber}";

        // Returns null when ReadKimStructure has not run for this pair or the module scope has
        // been invalidated.
        if (_memoryCache.TryGetValue(key, out byte[] pdfBytes))
        {
            return new() { Data = pdfBytes };
        }

        return null;
    }

    /// <inheritdoc />
    public Shared.Application.Contracts.Models.File GetKimAudio(int examModuleId, string kimNumber,
        int taskNumber, string fileName)
    {
        var key = $"voice_audio_{examModuleId}_{kimNumber}_{fileName}";
        // The key uses module, KIM number and file name; a miss returns null rather than throwing.
        if (_memoryCache.TryGetValue(key, out KimAudio kimAudio))
        {
            return new Shared.Application.Contracts.Models.File
            {
                Name = kimAudio.Name,
                Data = kimAudio.Data
            };
        }

        return null;
    }

    /// <inheritdoc />
    public async Task<Shared.Application.Contracts.Models.File> GetSoundAccompanimentAsync(
        SoundAccompanimentArgs args)
    {
#nullable enable
        // Maps subject codes 29, 30, 31 and 33 to a language prefix; every other code falls back
        // to "ru".
        var lang = args.SubjectCode switch
        {
            29 => "en",
            30 => "de",
            31 => "fr",
            33 => "es",
            _ => "ru"
        };

        // The technical KIM uses its own prompt set whatever the subject.
        if (args.KimNumber == "tech_kim")
            lang = "voice_techKim";

        // The switch has no default arm, so a StepType not listed throws
        // SwitchExpressionException.
        var number = args.StepType switch
        {
            Contracts.Enums.StepType.ReadyToStart => "start",
            Contracts.Enums.StepType.StartSpeaking => "Start_speaking_please",
            Contracts.Enums.StepType.Finish => "The_test_is_over_thank_you",
            Contracts.Enums.StepType.Task => $"Task_N{args.Number}",
            Contracts.Enums.StepType.Question => $"Question_{args.Number}"
        };
#nullable disable

        // Example: subject 29, step Task, Number 3 gives "en.Task_N3.ogg"; a tech KIM at Finish
        // gives "voice_techKim.The_test_is_over_thank_you.ogg".
        var fileName = $"{lang}.{number}.ogg";

        var file = await _soundAccompanimentSource.GetSoundAccompanimentAsync(fileName);
        return _mapper.Map<Shared.Application.Contracts.Models.File>(file);
    }

    /// <inheritdoc />
    public async Task<TextResource> GetTextResourceAsync(int examModuleId, string kimNumber)
    {
        // Reads only the module's IsOvz flag and the subject code of its exam; null when the
        // module id is unknown.
        var textResource = await _repository.ExecuteAsync(async ctx =>
        {
            return await ctx.ExamModules
                .Where(m => m.Id == examModuleId)
                .Select(m => new { m.IsOvz, m.Exam.SubjectCode }).FirstOrDefaultAsync();
        });

        if (textResource is null)
            return null;

        // This is the same subject-to-language table as in GetSoundAccompanimentAsync, so the two
        // methods pick matching resources.
        string lang = textResource.SubjectCode switch
        {
            29 => "en",
            30 => "de",
            31 => "fr",
            33 => "es",
            _ => "ru"
        };

        lang = kimNumber == "tech_kim" ? "voice_techKim" : lang;

        // The OVZ variant is requested only for regular KIMs; the technical KIM always gets the
        // standard resource.
        var res = await _textResourceSource.GetResourceAsync(lang, textResource.IsOvz && kimNumber != "tech_kim");

        // The source returns JSON text, which is parsed here into the TextResource model.
        return System.Text.Json.JsonSerializer.Deserialize<TextResource>(res);
    }

    /// <inheritdoc />
    public async Task SetAudioInDeviceNameAsync(int examModuleId, string kimNumber, string audioInDeviceName)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var voiceKim =
                await ctx.VoiceKims.FirstOrDefaultAsync(i =>
                    i.ExamModuleId == examModuleId && i.KimNumber == kimNumber);

            // A missing row is ignored silently, and the database is written only when the device
            // name actually changes.
            if (voiceKim is not null && voiceKim.AudioInDeviceName != audioInDeviceName)
            {
                voiceKim.AudioInDeviceName = audioInDeviceName;
                await ctx.SaveChangesAsync();
            }
        });
    }

    /// <inheritdoc />
    public async Task SetBeginExamDateTimeAsync(int examModuleId, string kimNumber)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var voiceKim = await ctx.VoiceKims
                .FirstOrDefaultAsync(i => i.ExamModuleId == examModuleId && i.KimNumber == kimNumber);

            // The first stamp wins and later calls do nothing. Once set, this value makes
            // FindKimAsync refuse the registration number.
            if (voiceKim is null || voiceKim.BeginExamDateTime.HasValue)
                return;

            voiceKim.BeginExamDateTime = DateTime.Now;
            await ctx.SaveChangesAsync();
        });
    }

    /// <inheritdoc />
    public async Task SetEndExamDateTimeAsync(int examModuleId, string kimNumber)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var voiceKim = await ctx.VoiceKims
                .FirstOrDefaultAsync(i => i.ExamModuleId == examModuleId && i.KimNumber == kimNumber);

            // Like the start time, the end time is written once; repeated calls keep the first
            // value.
            if (voiceKim is null || voiceKim.EndExamDateTime.HasValue)
                return;

            voiceKim.EndExamDateTime = DateTime.Now;
            await ctx.SaveChangesAsync();
        });
    }

    /// <inheritdoc />
    public async Task ClearExamDataAsync(int examModuleId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // Loads the module's rows into memory first so that files, records and KIMs can be
            // marked for removal and deleted in one SaveChanges.
            var kims = await ctx.VoiceKims
                .Where(k => k.ExamModuleId == examModuleId)
                .ToListAsync();

            if (kims.Any())
            {
                var kimIds = kims.Select(k => k.Id).ToList();

                var records = await ctx.VoiceRecords
                    .Where(r => kimIds.Contains(r.VoiceKimId))
                    .ToListAsync();

                var recordIds = records.Select(r => r.Id).ToList();

                var files = await ctx.VoiceFiles
                    .Where(f => recordIds.Contains(f.VoiceRecordId))
                    .ToListAsync();

                // Files, then records, then KIMs are removed, children before parents. The cached
                // KIM data and chunk folders are left as they are.
                ctx.VoiceFiles.RemoveRange(files);
                ctx.VoiceRecords.RemoveRange(records);
                ctx.VoiceKims.RemoveRange(kims);

                await ctx.SaveChangesAsync();

                _logger.LogInformation($"Данные экзамена для модуля {examModuleId} сброшены.");
            }
        });
    }

    /// <summary>
    /// Возвращает запись VoiceKim вместе с её записями по экзамену и номеру КИМ.
    /// </summary>
    /// <param name="ctx">Контекст базы данных</param>
    /// <param name="examModuleId">Id экзамена из нашей системы</param>
    /// <param name="kimNumber">Номер кима</param>
    /// <returns></returns>
    private async Task<VoiceKim> GetVoiceKimAsync(VoiceDbContext ctx, int examModuleId, string kimNumber)
    {
        // Returns null when no row matches; SetSpeakerVolumeAsync, SaveRecordAsync and
        // SaveWebmToDatabaseAsync dereference the result, so they need the row to exist.
        return await ctx.VoiceKims
            .Include(k => k.VoiceRecords)
            .FirstOrDefaultAsync(k => k.ExamModuleId == examModuleId && k.KimNumber == kimNumber);
    }

    /// <summary>
    /// Создает запись VoiceKim в БД.
    /// </summary>
    private async Task<VoiceKim> CreateVoiceKimAsync(VoiceDbContext ctx, int examModuleId, string brNumber,
        string kimNumber, int variant)
    {
        // The row is saved immediately, so the entity returned to the caller is already stored
        // when it is mapped.
        var voiceKim = new VoiceKim
        {
            ExamModuleId = examModuleId,
            BrNumber = brNumber,
            KimNumber = kimNumber,
            VariantNumber = variant,
            CreateDateTime = DateTime.Now
        };

        await ctx.VoiceKims.AddAsync(voiceKim);
        await ctx.SaveChangesAsync();
        return voiceKim;
    }

    /// <summary>
    /// Builds "{root}/{fileName}_chunks" and throws if the resolved path lies outside root.
    /// Example: with root "/data/TempChunks", "a" gives "/data/TempChunks/a_chunks", while "../b"
    /// resolves to "/data/b_chunks" and fails the check.
    /// </summary>
    private static string GetChunksFolder(string baseFolder, string fileName)
    {
        var root = Path.GetFullPath(baseFolder);
        var folder = Path.GetFullPath(Path.Combine(root, $"{fileName}_chunks"));
        // Adding the trailing separator stops a sibling such as "/data/TempChunksX" from passing
        // the prefix test.
        var rootPrefix = Path.EndsInDirectorySeparator(root) ? root : root + Path.DirectorySeparatorChar;

        if (!folder.StartsWith(rootPrefix, StringComparison.Ordinal))
            throw new InvalidOperationException("Некорректное имя файла записи " + fileName);

        return folder;
    }

    private void WriteAudioChunkToFile(string chunksFolder, VoiceRecord record)
    {
        if (!Directory.Exists(chunksFolder))
            Directory.CreateDirectory(chunksFolder);

        // Each chunk file is named after its index, so a resent chunk with the same index
        // overwrites the earlier file.
        var chunkPath = Path.Combine(chunksFolder, $"{record.ChunkIndex}.part");

        _fileSaver.Save(chunkPath, record.File);
    }

    /// <summary>
    /// A file name that is not an integer makes int.Parse throw FormatException, which the caller
    /// logs and rethrows.
    /// </summary>
    private void CheckChunkIndicesOrder(string[] chunkFiles, int examModuleId, string kimNumber, int taskNumber)
    {
        // Проверяем, что все индексы есть и по порядку
        var existingIndices = chunkFiles
            .Select(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
            .ToList();

        if (!existingIndices.Any())
        {
            throw new InvalidOperationException(
                $"Произошла ошибка валидации чанков. Экзамен {examModuleId} КИМ {kimNumber}. Не найдено ни одного файла чанка для записи.");
        }

        // The check assumes indices start at 0. Example: files 0, 1 and 3 give a maximum of 3 and
        // an expected count of 4, but only 3 files exist, so the recording is rejected.
        var expectedIndex = existingIndices.Max() + 1;

        _logger.LogInformation($"Сохранение чанков завершено. КИМ: {kimNumber}, Задание: {taskNumber}, Чанков: {expectedIndex}.");
                    
        // Для детективной проверки потерь пакетов в канале передачи, в случае обнаружения потерь прямо объявляем
        // аварию с соответствующим информированием клиента.
        if (existingIndices.Count != expectedIndex)
        {
            string errMessage = $"Ошибка целостности записи чанков для записи: КИМ: {kimNumber}, Задание: {taskNumber}. Получено {existingIndices.Count} чанков, ожидалось {expectedIndex}";
            _logger.LogError(errMessage);
            throw new InvalidOperationException(errMessage);
        }
    }

    /// <summary>
    /// Sorting by the parsed number puts "10.part" after "9.part"; a plain string sort would give
    /// 1, 10, 2.
    /// </summary>
    private async Task<byte[]> CombineChunksAsync(string[] chunkFiles)
    {
        // Читаем чанки по порядку, объединяем в один WebM
        var orderedChunkPaths = chunkFiles
            .Select(filePath => new
            {
                Path = filePath,
                Index = int.Parse(Path.GetFileNameWithoutExtension(filePath))
            })
            .OrderBy(x => x.Index)
            .Select(x => x.Path)
            .ToArray();

        // The whole recording is built in memory before encoding, so memory use grows with the
        // recording's length.
        using var ms = new MemoryStream();

        foreach (var chunkPath in orderedChunkPaths)
        {
            var chunkBytes = await System.IO.File.ReadAllBytesAsync(chunkPath);
            await ms.WriteAsync(chunkBytes, 0, chunkBytes.Length);
        }

        return ms.ToArray();
    }

    /// <summary>
    /// Performs the replace-and-insert step of the chunked path; it stores WebM only, already
    /// encoded by the caller.
    /// </summary>
    private async Task SaveWebmToDatabaseAsync(
        int examModuleId,
        string kimNumber,
        VoiceRecord record,
        byte[] encodedRecord,
        int originalDataLength)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // The using declaration disposes the transaction when the lambda ends, whether it
            // committed or failed.
            using var transaction = await ctx.Database.BeginTransactionAsync();
            try
            {
                var voiceKim = await GetVoiceKimAsync(ctx, examModuleId, kimNumber);

                // As in SaveRecordAsync, only one record is kept per KIM and task, so the old take
                // and its files are deleted first.
                var oldRecord = await ctx.VoiceRecords
                    .Include(r => r.Files)
                    .FirstOrDefaultAsync(r =>
                        r.VoiceKimId == voiceKim.Id &&
                        r.TaskNumber == record.TaskNumber
                    );

                if (oldRecord is not null)
                {
                    var files = await ctx.VoiceFiles
                        .Where(f => f.VoiceRecordId == oldRecord.Id)
                        .ToListAsync();

                    ctx.VoiceFiles.RemoveRange(files);
                    ctx.VoiceRecords.Remove(oldRecord);
                    await ctx.SaveChangesAsync();
                }

                // The file is attached through rec.Files, so EF Core adds it together with the
                // record when rec is saved.
                var rec = _mapper.Map<Domain.Shared.Entities.VoiceRecord>(record);
                var webmFile = new WebmFile
                {
                    VoiceRecordId = rec.Id, Data = encodedRecord
                };
                rec.Files.Add(webmFile);

                rec.VoiceKimId = voiceKim.Id;
                rec.CreateDate = DateTime.Now;

                // The timing covers the add, the save and the commit, that is the database cost of
                // the whole recording.
                var sw = Stopwatch.StartNew();
                await ctx.VoiceRecords.AddAsync(rec);
                await ctx.SaveChangesAsync();
                await transaction.CommitAsync();
                sw.Stop();

                var duration = (record.EndTime - record.StartTime).TotalMilliseconds;

                _logger.LogInformation($"Запись сохранена в БД. " +
                    $"id: {rec.Id}, КИМ: {kimNumber}, Задание: {record.TaskNumber}, " +
                    $"Длительность: {duration} мс, Размер: {originalDataLength} байт, " +
                    $"Файл: {kimNumber}_{record.TaskNumber}.webm. Время записи в БД: {sw.ElapsedMilliseconds} мс.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при сохранении записи " + record.FileName + " в БД");

                await transaction.RollbackAsync();
                // After the rollback the original exception is rethrown, and SaveRecordChunkAsync
                // logs it a second time.
                throw;
            }
        });
    }

    /// <summary>
    /// Errors are logged, not thrown, so the finally block in SaveRecordChunkAsync always goes on
    /// to release the semaphore.
    /// </summary>
    private void CleanupChunksFolder(string tempFolder)
    {
        // Очищаем папку со временными файлами.
        if (!Directory.Exists(tempFolder)) return;

        try
        {
            Directory.Delete(tempFolder, true);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Не удалось удалить временную папку с чанками " + tempFolder);
        }
    }

    /// <summary>
    /// An existing OGG file is preferred; otherwise the WebM file is converted, and null is
    /// returned when neither content type is present.
    /// </summary>
    private async Task<VoiceFile> EnsureOggFileAsync(VoiceDbContext ctx, Guid recordId, List<VoiceFile> files)
    {
        var ogg = files.FirstOrDefault(f => f.ContentType == "audio/ogg");
        if (ogg != null) return ogg;

        var webm = files.FirstOrDefault(f => f.ContentType == "audio/webm");
        if (webm == null) return null;

        return await ConvertAndPersistOggAsync(ctx, recordId, webm);
    }

    private async Task<VoiceFile> ConvertAndPersistOggAsync(VoiceDbContext ctx, Guid recordId,
        VoiceFile webmSource)
    {
        try
        {
            // The record's details are loaded only for the log lines; if the record is missing the
            // log shows empty values and conversion still goes ahead.
            var record = await ctx.VoiceRecords
                .Where(r => r.Id == recordId)
                .Select(r => new
                {
                    KimNumber = r.VoiceKim.KimNumber,
                    TaskNumber = r.TaskNumber,
                    Duration = (int)(r.EndTime - r.StartTime).TotalMilliseconds
                })
                .FirstOrDefaultAsync();
            
            _logger.LogInformation($"Начало конвертации записи. id: {recordId}, КИМ: {record?.KimNumber}, Задание: {record?.TaskNumber}, " +
                $"Длительность: {record?.Duration}, Размер: {webmSource.Data.Length} байт, Файл: {record?.KimNumber}_{record?.TaskNumber}.webm");

            byte[] oggBytes = ConvertWebmToOggInternal(webmSource.Data);

            var newFile = new OggFile
            {
                VoiceRecordId = recordId,
                Data = oggBytes
            };

            // Any existing file of the OGG content type for this record is removed inside the same
            // transaction as the insert.
            var existing = await ctx.VoiceFiles
                .FirstOrDefaultAsync(f => f.VoiceRecordId == recordId && f.ContentType == newFile.ContentType);

            var transaction = await ctx.Database.BeginTransactionAsync();

            if (existing != null)
            {
                ctx.VoiceFiles.Remove(existing);
                await ctx.SaveChangesAsync();
            }

            await ctx.VoiceFiles.AddAsync(newFile);

            await ctx.SaveChangesAsync();

            await transaction.CommitAsync();

            _logger.LogInformation($"Конвертация завершена. id: {recordId}, КИМ: {record?.KimNumber}, Задание: {record?.TaskNumber}, " +
                $"Длительность: {record?.Duration}, Размер: {newFile.Data.Length} байт, Файл: {record?.KimNumber}_{record?.TaskNumber}.ogg");

            return newFile;
        }
        catch (Exception conb)
        {
            _logger.LogError(conb, $"Ошибка конвертации {recordId}.");
            return null;
        }
    }

    /// <summary>
    /// Stored bytes are decoded, converted to OGG and encoded again, which is the same storage
    /// format that SaveRecordAsync writes.
    /// </summary>
    private byte[] ConvertWebmToOggInternal(byte[] webmData)
    {
        byte[] decoded = _audioDecoder.Decode(webmData);
        byte[] ogg = _audioEncoder.ConvertWebmToOgg(decoded);
        return _audioEncoder.Encode(ogg);
    }

    /// <summary>
    /// Reads the record's times through file.VoiceRecord for the log, so that navigation must be
    /// loaded or fixed up by the context.
    /// </summary>
    private Shared.Application.Contracts.Models.File CreateFileResponse(VoiceFile file, string kim, int task)
    {
        var decoded = _audioDecoder.Decode(file.Data);

        _logger.LogInformation($"Запись готова для прослушивания. id: {file.VoiceRecordId}, КИМ: {kim}, Задание: {task}, " +
            $"Длительность: {(int)(file.VoiceRecord.EndTime - file.VoiceRecord.StartTime).TotalMilliseconds} мс, " +
            $"Файл: {kim}_{task}.ogg");

        // Decoded bytes are returned, so the caller receives playable OGG data named by KIM and
        // task.
        return new Shared.Application.Contracts.Models.File { Data = decoded, Name = $"{kim}_{task}.ogg" };
    }
}
