/*
 * Exports the stored voice answers of one exam module to a folder as one .audio file per task,
 * plus an encrypted header.xd that describes the exam, its participants, their records and a log.
 * Works are loaded through GetAndPrepareVoiceKimsAsync, which tries to build a missing Ogg file
 * from a Webm file and saves it, so both ExportAsync and VerifyAnswersIntegrity can write to the
 * database. The target folder name is built from the region, subject, exam date, station,
 * auditorium and computer codes. ExportAsync, CheckExistingAnswers and VerifyAnswersIntegrity each
 * repeat that pattern, so all three must stay identical. KIMs numbered "tech_kim" are left out
 * everywhere except TechExportAsync, which writes their audio separately.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Services;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;
using System.Diagnostics;
using System.Globalization;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Entities;
using Voice.Domain.Shared.Enums;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Services;
using Voice.Ef;
using LogLevel = Voice.Domain.Shared.Enums.LogLevel;
using VoiceRecord = Voice.Domain.Shared.Entities.VoiceRecord;
using Record = Voice.Domain.Shared.Models.Export.Record;

namespace Voice.Application.Services;

internal class VoiceExportService : IVoiceExportService
{
    private readonly IAuditoriumService _auditoriumService;
    private readonly IAudioDecoder _audioDecoder;
    private readonly IAudioEncoder _audioEncoder;
    private readonly IExamModulesService _examModulesService;
    /// <summary>
    /// File writer; its Save returns a string that ExportAsync compares with the MD5 hash of the
    /// data it passed in.
    /// </summary>
    private readonly IFileSaver _fs;

    private readonly IVoiceExportSettings _exportSettings;
    /// <summary>
    /// Encrypts an Exam into header.xd in ExportAsync and decrypts an existing header in
    /// VerifyAnswersIntegrity.
    /// </summary>
    private readonly IHeaderCryptoService<Exam> _headerCryptoService;
    private readonly ILogger<VoiceExportService> _logger;
    private readonly IMapper _mapper;
    private readonly IRepository<VoiceDbContext> _repository;
    private readonly ISettingsService _settingsService;

    public VoiceExportService(ISettingsService settingsService,
        IExamModulesService examModulesService,
        IAuditoriumService auditoriumService,
        IHeaderCryptoService<Exam> headerCryptoService,
        IAudioEncoder audioEncoder,
        IAudioDecoder audioDecoder,
        IFileSaver fs,
        IVoiceExportSettings exportSettings,
        IRepository<VoiceDbContext> repository,
        IMapper mapper,
        ILogger<VoiceExportService> logger)
    {
        _settingsService = settingsService;
        _examModulesService = examModulesService;
        _auditoriumService = auditoriumService;
        _headerCryptoService = headerCryptoService;
        _audioEncoder = audioEncoder;
        _audioDecoder = audioDecoder;
        _fs = fs;
        _exportSettings = exportSettings;
        _repository = repository;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Проверяет, были ли отправлены ответы на устройство распознавания голоса
    /// </summary>
    /// <param name="examModuleId"></param>
    /// <returns></returns>
    public async Task<bool> IsUsedAsync(int examModuleId)
    {
        // True when at least one non-technical KIM of the module has a voice record of any type,
        // not only answers.
        return await _repository.ExecuteAsync(ctx =>
            ctx.VoiceKims
                .Include(k => k.VoiceRecords)
                .Where(k => k.ExamModuleId == examModuleId)
                .Where(k => k.KimNumber != "tech_kim")
                .Where(k => k.VoiceRecords.Any())
                .AnyAsync());
    }

    /// <summary>
    /// Список сохранённых для экспорта работ
    /// </summary>
    public async Task<List<VoiceExamExportItem>> GetListAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var data = await ctx.VoiceKims
                .Include(k => k.VoiceRecords)
                .Where(k => k.ExamModuleId == examModuleId)
                .Where(k => k.KimNumber != "tech_kim")
                .Where(k => k.VoiceRecords.Any())
                .ToListAsync();

            // Only Answer-type records are counted, so a KIM whose records are all of other types
            // still appears, with AnswerCount 0 and TotalAnswerDuration 0.
            return data
                .Select(i => new
                {
                    VoiceKim = i,
                    Records = i.VoiceRecords.Where(r => r.RecordType == RecordType.Answer).ToList()
                })
                .Select(x => new VoiceExamExportItem
                {
                    BrNumber = x.VoiceKim.BrNumber,
                    KimNumber = x.VoiceKim.KimNumber,
                    EndExamDateTime = x.VoiceKim.EndExamDateTime ??
                                      (x.Records.Any() ? (DateTime?)x.Records.Max(a => a.EndTime) : null),
                    AnswerCount = x.Records.Count,
                    TotalAnswerDuration = x.Records.Any() ? (int)x.Records.Sum(a => (a.EndTime - a.StartTime).TotalSeconds) : 0,
                    SaveDateTime = x.VoiceKim.SaveDateTime
                })
                .ToList();
        });
    }

    /// <summary>
    /// Экспорт всех сохраненных ответов
    /// </summary>
    public async Task ExportAsync(int examModuleId, string path)
    {
        var station = await _settingsService.GetStationAsync();

        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);

        var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId, false);

        // Loading the works can also convert and persist missing Ogg files before anything is
        // written.
        var works = await GetAndPrepareVoiceKimsAsync(examModuleId);

        var di = new DirectoryInfo(path);
        // The last segment is zero-padded; for example region 5, subject 9, station 12, auditorium
        // 34 and computer 7 give "05-09-<yyyyMMdd>-0012-0034-007" under the export answer folder.
        var paths = new List<string>
        {
            di.FullName,
            _exportSettings.ExportAnswerFolderName,
            $"{station.RegionCode:00}-{examModule?.SubjectCode:00}-{examModule?.ExamDate:yyyyMMdd}-{station.StationCode:0000}-{auditorium?.Code:0000}-{station.ComputerNumber:000}"
        };

        var targetDir = Path.Combine(paths.ToArray());

        if (!Directory.Exists(targetDir))
        {
            Directory.CreateDirectory(targetDir);
        }

        // Set when any saved file's returned value differs from its MD5; it triggers the
        // broken-folder copy and the exception after the header is written.
        var hasHashErrors = false;
        foreach (var work in works)
        foreach (var record in work.VoiceRecords)
        {
            // Records without an Ogg file are logged and skipped, so they get no .audio file and,
            // further down, no Record entry in the header.
            var oggFile = record.Files.OfType<OggFile>().FirstOrDefault();
            if (oggFile == null)
            {
                _logger.LogError($"Отстутсуют аудио файлы для номера КИМ {work.KimNumber} задание {record.TaskNumber}.");
                continue;
            }

            var hash = oggFile.Data.GetMd5Hash();
            // File names follow "<KimNumber>_<TaskNumber>.audio"; the header Records below use the
            // same name, so the two must match.
            var compare = _fs.Save(Path.Combine(targetDir, $"{work.KimNumber}_{record.TaskNumber}.audio"), oggFile.Data);
            if (hash != compare)
            {
                hasHashErrors = true;
            }
        }

        // Builds the header log with two entries per record, both stamped with the record
        // StartTime and ordered by task number inside each KIM.
        var persons = works.SelectMany(k => k.VoiceRecords.OrderBy(r => r.TaskNumber)
                .SelectMany(r =>
                {
                    var logItems = new List<LogItem>();
                    logItems.Add(new LogItem
                    {
                        Time = r.StartTime,
                        LogLevel = LogLevel.Info,
                        State = VoiceKimState.SoundRecorder,
                        Message = $"Record('{r.VoiceKim.KimNumber}', '{r.VoiceKim.VariantNumber}', False, {r.TaskNumber}, {GetDuration(r):hh\\:mm\\:ss})"
                    });
                    
                    logItems.Add(new LogItem
                    {
                        Time = r.StartTime,
                        LogLevel = LogLevel.Info,
                        State = VoiceKimState.FileRecord,
                        Message = $"AddRecord('{r.VoiceKim.KimNumber}', '{r.VoiceKim.VariantNumber}', False, {r.TaskNumber}, {r.StartTime.ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture)})"
                    });

                    return logItems;
                }))
            .ToList();

        var exam = new Exam
        {
            Region = $"{station.RegionCode:00}",
            ComputerNumber = $"{station.ComputerNumber:000}",
            StationCode = $"{station.StationCode:0000}",
            AuditoirumCode = $"{auditorium.Code:0000}",
            ExamDate = examModule.ExamDate,
            SubjectName = examModule.SubjectName,
            SubjectCode = $"{examModule.SubjectCode:00}",
            Restored = false,
            Tag = string.Empty,
            Log = persons
        };
        // One Person per work; the Special flag comes from the module, not from the individual
        // KIM.
        exam.Persons.AddRange(works.Select(k => new Person
        {
            KimNumber = k.KimNumber,
            Special = examModule.IsOvz,
            VariantNumber = k.VariantNumber,

            Records = k.VoiceRecords
                .Where(r => r.Files.OfType<OggFile>().Any())
                .Select(r =>
                {
                    // The Where above guarantees an Ogg file exists, so First cannot throw here.
                    var file = (VoiceFile)r.Files.OfType<OggFile>().First();
                    // This SHA256 is what VerifyAnswersIntegrity later compares with the current
                    // audio to detect a drive that already holds different recordings.
                    var hash = file.Data.GetSHA256Hash();
                    var name = $"{k.KimNumber}_{r.TaskNumber}.audio";
                    _ = file.Data.MakeHashList();
                    // Negative durations are clamped to 0, and Samples is seconds times the fixed
                    // 44100 rate, so a 30-second answer gives 1,323,000.
                    var duration = (int)Math.Max((r.EndTime - r.StartTime).TotalSeconds, 0);
                    var rate = 44100;

                    return new Record
                    {
                        Id = r.TaskNumber,
                        FileName = name,
                        Hash = hash,
                        StartTime = r.StartTime,
                        PhotoNumber = r.PhotoNumber,
                        VolumeAvg = 0,
                        VolumeMax = 0,
                        Bps = 4,
                        Channels = 1,
                        Rate = rate,
                        Samples = duration * rate,
                        Tag = string.Empty,
                        HashList = null
                    };
                })
                .OrderBy(r => r.Id)
                .ToList()
        }));

        using var memoryStream = new MemoryStream();
        // The encrypted header is kept in memory first, so the same bytes can be written both to
        // the target folder and, on hash errors, to the broken folder.
        await _headerCryptoService.EncryptAsync(exam, memoryStream);
        var bytes = memoryStream.ToArray();
        _fs.Save(Path.Combine(targetDir, "header.xd"), bytes);

        if (hasHashErrors)
        {
            // Если были ошибки сохранения файлов перезапишем данные на диск
            var broken = Path.Combine(di.FullName, "broken", $"{station.RegionCode:00}-{examModule.SubjectCode:00}-{examModule.ExamDate:yyyyMMdd}-{station.StationCode:0000}-{auditorium.Code:0000}-{station.ComputerNumber:000}");
            foreach (var work in works)
            foreach (var record in work.VoiceRecords)
            {
                var file = (VoiceFile)record.Files.OfType<OggFile>().FirstOrDefault();
                if (file == null)
                {
                    continue;
                }
                var filename = $"{work.KimNumber}_{record.TaskNumber}.audio";
                var path1 = Path.Combine(broken, filename);
                _fs.Save(path1, file.Data);
            }

            _fs.Save(Path.Combine(broken, "header.xd"), bytes);

            // Throwing here means SaveDateTime is not updated, so a failed export leaves the works
            // marked as unsaved.
            throw new InvalidOperationException($"Ошибка сохранения. \nУбедитесь в достаточности свободного места и наличии прав для записи, или используйте другой диск");
        }

        // Reached only after every file matched its hash; marks each exported work with the
        // current local time.
        await _repository.ExecuteAsync(async ctx =>
        {
            var utcNow = DateTime.Now;
            foreach (var work in works)
            {
                // The works were loaded without tracking, so each one is looked up again by Id to
                // get a tracked entity that SaveChangesAsync will update.
                var record = await ctx.VoiceKims.FindAsync(work.Id);
                if (record != null)
                {
                    record.SaveDateTime = utcNow;
                }
            }
            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// Сформировать данные в паке и проверить, что выбранный флэш накопитель не содержит сохраненных данных
    /// </summary>
    /// <param name="examModuleId">Id модуля экзамена</param>
    /// <param name="path">Путь</param>
    /// <returns></returns>
    public async Task<CheckRecordResult> CheckExistingAnswers(int examModuleId, string path)
    {
        try
        {
            var station = await _settingsService.GetStationAsync();
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId, false);
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            if (examModule == null)
            {
                throw new InvalidOperationException($"Не удалось найти модуль");
            }
            // The folder name must match the one ExportAsync builds; only whether that directory
            // exists is checked, not what it contains.
            var finalPath = $"{station.RegionCode:00}-{examModule.SubjectCode:00}-{examModule.ExamDate:yyyyMMdd}-{station.StationCode:0000}-{auditorium.Code:0000}-{station.ComputerNumber:000}";

            var exists = Directory.Exists(Path.Combine(path, _exportSettings.ExportAnswerFolderName, finalPath));
            // CanExport is true in both cases; ErrorMessage carries the status marker "EXISTS" or
            // "NOT_FOUND" for the caller to act on.
            return new CheckRecordResult()
            {
                CanExport = true,
                ErrorMessage = exists ? "EXISTS" : "NOT_FOUND"
            };
        }
        catch (Exception ex)
        {
            // Any failure, including a missing module, becomes CanExport false with the exception
            // message.
            return new CheckRecordResult()
            {
                CanExport = false,
                ErrorMessage = ex.Message
            };
        }
    }

    /// <summary>
    /// Проверяет на флешке наличие сохраненных ответов которые к выгрузке в модуль протокола
    /// </summary>
    /// <param name="examModuleId"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public async Task<CheckRecordResult> VerifyAnswersIntegrity(int examModuleId, string path)
    {
        try
        {
            // This call may convert and store Ogg files, so the check below only sees records that
            // still lack Ogg after a conversion attempt.
            var works = await GetAndPrepareVoiceKimsAsync(examModuleId);

            // Определяем, есть ли записи, не прошедшие конвертацию.
            var hasUnconvertedWarnings = works
                .SelectMany(w => w.VoiceRecords)
                .Any(rec => rec.Files.Any(f => f is WebmFile) && !rec.Files.Any(f => f is OggFile));

            // Returns before the drive is inspected at all, so hash conflicts are not checked
            // while unconverted answers remain.
            if (hasUnconvertedWarnings)
            {
                // Возвращаем предупреждение, разрешая продолжить
                return new CheckRecordResult
                {
                    CanExport = true,
                    HasWarnings = true,
                    ErrorMessage = "Обнаружены необработанные ответы участников экзамена. Не все ответы будут сохранены"
                };
            }

            var station = await _settingsService.GetStationAsync();
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId, false);

            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var finalPath = $"{station.RegionCode:00}-{examModule.SubjectCode:00}-{examModule.ExamDate:yyyyMMdd}-{station.StationCode:0000}-{auditorium.Code:0000}-{station.ComputerNumber:000}";
            var headerPath = Path.Combine(path, _exportSettings.ExportAnswerFolderName, finalPath, "header.xd");
            
            // With no header on the drive there is nothing to conflict with, so export is allowed
            // with no warning.
            if (!File.Exists(headerPath))
            {
                return new CheckRecordResult()
                {
                    CanExport = true,
                };
            }

            Exam? existExam = null;
            try
            {
                // Only InvalidOperationException is treated as an unreadable header; existExam
                // then stays null, every comparison below is skipped and export proceeds. Other
                // exceptions reach the outer catch.
                existExam = await _headerCryptoService.DecryptAsync(headerPath);
            }
            catch (InvalidOperationException)
            {
                _logger.LogWarning($"Не удалось прочитать файл {headerPath}. Будут перезаписаны все ответы.");
            }

            var hasWarnings = false;
            foreach (var work in works)
            {
                // KIMs absent from the existing header yield a null person, so their records pass
                // without comparison.
                var person = existExam?.Persons.FirstOrDefault(p => p.KimNumber == work.KimNumber);

                foreach (var record in work.VoiceRecords)
                {
                    var oggFile = record.Files.OfType<OggFile>().FirstOrDefault();
                    // Reached for records that have no Ogg but did not trip the earlier Webm
                    // check, such as records with no files at all.
                    if (oggFile == null)
                    {
                        // если для записи нет OggFile — пропускаем проверки контента
                        hasWarnings = true;
                        continue;
                    }

                    // ищем соответствующую запись в exam.Persons -> Records
                    var examRecord = person?.Records.FirstOrDefault(r => r.Id == record.TaskNumber);

                    // Проверяем что если файл уже есть на носителе
                    // он не отличается от текущего в памяти
                    var existsHash = examRecord?.Hash;
                    var currentHash = oggFile.Data.GetSHA256Hash();
                    // A conflict is only raised when both hashes are known and differ; the throw
                    // is caught by the outer handler and turned into CanExport false with this
                    // message.
                    if (existsHash != null && currentHash != null && existsHash != currentHash)
                    {
                        throw new InvalidOperationException($"Сохранение не будет выполнено. На выбранном флеш-накопителе уже имеются аудиозаписи ответов участников из аудитории {auditorium.Code}, № компьютера {station.ComputerNumber}.\r\nДля сохранения аудиозаписей ответов участников с данного компьютера используйте другой флеш-накопитель");
                    }
                }
            }

            // ErrorMessage is filled in even when hasWarnings is false, so callers should read
            // HasWarnings to decide whether to show it.
            return new CheckRecordResult()
            {
                CanExport = true,
                HasWarnings = hasWarnings,
                ErrorMessage = "Обнаружены необработанные ответы участников экзамена. Не все ответы будут сохранены"
            };
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex);
            return new CheckRecordResult()
            {
                CanExport = false,
                ErrorMessage = ex.Message
            };
        }
    }

    /// <summary>
    /// Записывает на отдельный диск сырые ответы пробного экзамена
    /// </summary>
    /// <param name="examModuleId"></param>
    /// <param name="path"></param>
    public async Task TechExportAsync(int examModuleId, string path)
    {
        var station = await _settingsService.GetStationAsync();
        var em = await _examModulesService.GetExamModuleAsync(examModuleId);

        var persons = await _repository.ExecuteAsync(async ctx =>
        {
            // Unlike the other queries, this one selects only the "tech_kim" KIMs and does not
            // require them to have records.
            return await ctx.VoiceKims
                .Include(vk => vk.VoiceRecords)
                .ThenInclude((VoiceRecord r) => r.Files)
                .Where(vk => vk.ExamModuleId == examModuleId)
                .Where(vk => vk.KimNumber == "tech_kim")
                .ToListAsync();
        });

        var dir = path;
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        foreach (var person in persons)
        {
            foreach (var record in person.VoiceRecords)
            {
                var file = record.Files.OfType<OggFile>().FirstOrDefault();
                if (file == null)
                {
                    continue;
                }

                // The underscore-separated name uses the same station and module codes as the
                // export folder, with the task number last and an .ogg extension.
                var filename = Path.Combine(dir,
                    $"TechKimVoice_{station.RegionCode:00}_{station.StationCode:0000}_{em.SubjectCode:00}_{em.ExamDate:yyyyMMdd}_{station.ComputerNumber:000}_{record.TaskNumber}.ogg");

                // The stored data is passed through the audio encoder's Decrypt before saving, so
                // these files hold playable Ogg rather than the stored form.
                var data = _audioEncoder.Decrypt(file.Data);

                _fs.Save(filename, data);
            }
        }
    }

    #region Support

    private TimeSpan GetDuration(VoiceRecord voiceRecord)
    {
        // Negative when EndTime is before StartTime; it is used only in the header log message.
        return voiceRecord.EndTime - voiceRecord.StartTime;
    }


    /// <summary>
    /// Получить записи и конвертировать недостающие Webm в OGG (если доступно)
    /// </summary>
    private async Task<List<VoiceKim>> GetAndPrepareVoiceKimsAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Loaded without tracking, so Ogg files added to Files here are not saved by this
            // list; they are stored separately in ConvertAndPersistOggAsync.
            var data = await ctx.VoiceKims
                .AsNoTracking()
                .Include(vk => vk.VoiceRecords)
                .ThenInclude((VoiceRecord r) => r.Files)
                .Where(vk => vk.ExamModuleId == examModuleId && vk.KimNumber != "tech_kim")
                .Where(vk => vk.VoiceRecords.Any())
                .ToListAsync();

            // Проверяем записи: если есть файлы без OggFile — пытаемся сконвертировать
            foreach (var rec in data.SelectMany(w => w.VoiceRecords))
            {
                // Records with no files at all are left as they are; only records that have files
                // but no Ogg get a conversion attempt.
                if (rec.Files.Any() && !rec.Files.OfType<OggFile>().Any())
                {
                    var created = await EnsureOggFileForRecordAsync(ctx, rec);
                    // A failed conversion adds null to Files; later OfType<OggFile> lookups skip
                    // it, so the record still counts as lacking audio.
                    rec.Files.Add(created);
                }
            }

            return data;
        });
    }

    /// <summary>
    /// Returns an existing Ogg without converting, null when there is no Webm source, and otherwise
    /// the result of a conversion.
    /// </summary>
    private async Task<VoiceFile?> EnsureOggFileForRecordAsync(VoiceDbContext ctx, VoiceRecord rec)
    {
        var existing = rec.Files.OfType<OggFile>().FirstOrDefault();
        if (existing != null) return existing;

        var webm = rec.Files.OfType<WebmFile>().FirstOrDefault();
        if (webm == null)
        {
            return null;
        }

        return await ConvertAndPersistOggAsync(ctx, rec.Id, webm);
    }

    /// <summary>
    /// Any exception during conversion or saving is swallowed and reported as null, so one bad
    /// recording does not stop the whole load.
    /// </summary>
    private async Task<VoiceFile?> ConvertAndPersistOggAsync(VoiceDbContext ctx, Guid recordId, VoiceFile webmSource)
    {
        try
        {
            var oggBytes = ConvertWebmToOggInternal(webmSource.Data);
            var newFile = new OggFile
            {
                VoiceRecordId = recordId,
                Data = oggBytes
            };

            // The new file is saved immediately with its own SaveChangesAsync call, so a later
            // conversion failure does not undo earlier conversions.
            await ctx.VoiceFiles.AddAsync(newFile);
            await ctx.SaveChangesAsync();
            return newFile;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Decodes the Webm data to raw audio, converts it, and encodes the result, which produces the
    /// form stored in OggFile.Data.
    /// </summary>
    private byte[] ConvertWebmToOggInternal(byte[] webmData)
    {
        var raw = _audioDecoder.Decode(webmData);
        var normalized = _audioEncoder.ConvertWebmToOgg(raw);
        return _audioEncoder.Encode(normalized);
    }

    #endregion
}
