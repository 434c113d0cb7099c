/*
 * Verifies and exports oral-exam answers saved on a drive. CheckAsync keeps the answer folders
 * whose names match this station and exam date and checks each against its decrypted header.xd.
 * PackAsync reads the folders and file lists in its ExportPackageParams, writes one encrypted
 * .vbnk package per date, subject, region, station and auditorium, then a cover PDF per group.
 * GetOldPackagesOrCoverDocsAsync lists earlier packages and covers in that export folder for
 * DeleteOldFiles, comparing against the data merged by GetExamInfoAsync.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using AutoMapper;
using Crypto.Application.Contracts.Services;
using Data.Transfer.Enities;
using ExamManagement.Application.Contracts.Services;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Kim.Serializer.Serializer;
using Microsoft.Extensions.Logging;
using Scheduler.Core.Async;
using Shared.Application.Contracts.Services;
using SymmetricKeys.Application.Contracts.Services;
using Voice.Application.Contracts.Models.Export;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Services;
using File = Shared.Application.Contracts.Models.File;
using ICertificatePackageService = ExamManagement.Domain.Shared.Services.ICertificatePackageService;
using IReportService = Voice.Application.Contracts.Services.IReportService;

namespace Voice.Application.Services;

/// <summary>
/// The answer packages of the oral exam: checks the answers saved on a drive (the folders that
/// VoiceExportService writes), packs them per auditorium into encrypted .vbnk packages with their
/// cover documents, and finds and deletes the packages and cover documents of earlier exports.
/// </summary>
internal class PackageService : IPackageService
{
    /// <summary>
    /// PackAsync writes with this extension and GetOldPackagesOrCoverDocsAsync searches by it, so
    /// both must agree.
    /// </summary>
    private const string PackageExtension = ".vbnk";
    /// <summary>
    /// Answer folder name: two-digit region, two-digit subject, eight-digit yyyyMMdd date,
    /// four-digit station, four-digit auditorium and three-digit computer, joined by hyphens; the
    /// anchors reject names with any extra text.
    /// </summary>
    private static readonly Regex ExamFolder = new(@"^(?<region>\d{2})-(?<subject>\d{2})-(?<date>\d{8})-(?<station>\d{4})-(?<auditorium>\d{4})-(?<computer>\d{3})$");
    /// <summary>
    /// Cover document name as PackAsync writes it, matched case-insensitively: region, station and
    /// yyyyMMdd date, with no subject.
    /// </summary>
    private static readonly Regex CoverDoc = new(@"^Blank_VOICE_(?<region>\d{2})_(?<station>\d{4})_(?<date>\d{8})\.pdf$", RegexOptions.IgnoreCase);

    private readonly ICertificatePackageService _certificatePackageService;
    private readonly IConfigurationService _configurationService;
    private readonly ICryptoService _cryptoService;
    private readonly IExamModulesService _examModulesService;
    private readonly IVoiceExportSettings _exportSettings;
    private readonly IFileSaver _fileSaver;
    private readonly IHeaderCryptoService<Exam> _headerCryptoService;
    private readonly ILogger<PackageService> _logger;
    private readonly IMapper _mapper;
    private readonly IDataPackageSerialiser _packageSerialiser;
    private readonly IReportService _reportService;
    private readonly IScheduleManager _scheduleManager;
    private readonly IBSerializer _serializer;
    private readonly ISettingsService _settingsService;
    private readonly ISymmetricKeyService _symmetricKeyService;

    public PackageService(ICertificatePackageService certificatePackageService, IConfigurationService configurationService,
        ICryptoService cryptoService, IExamModulesService examModulesService, IVoiceExportSettings exportSettings,
        IFileSaver fileSaver, IHeaderCryptoService<Exam> headerCryptoService, ILogger<PackageService> logger, IMapper mapper,
        IDataPackageSerialiser packageSerialiser, IReportService reportService, IScheduleManager scheduleManager,
        IBSerializer serializer, ISettingsService settingsService, ISymmetricKeyService symmetricKeyService)
    {
        _certificatePackageService = certificatePackageService;
        _configurationService = configurationService;
        _cryptoService = cryptoService;
        _examModulesService = examModulesService;
        _exportSettings = exportSettings;
        _fileSaver = fileSaver;
        _headerCryptoService = headerCryptoService;
        _logger = logger;
        _mapper = mapper;
        _packageSerialiser = packageSerialiser;
        _reportService = reportService;
        _scheduleManager = scheduleManager;
        _serializer = serializer;
        _settingsService = settingsService;
        _symmetricKeyService = symmetricKeyService;
    }

    /// <summary>
    /// Export folder under the target path with the exam type name upper-cased: a type named Abc
    /// gives PPE_Results_ABC.
    /// </summary>
    private string ExportFolderName => $"PPE_Results_{_configurationService.ExamType.ToString().ToUpper()}";

    /// <summary>
    /// One result per exam folder of this station and exam date: the header read, each answer
    /// file found (IsMissing) and unchanged (IsFailed when its SHA-256 differs from the header's).
    /// </summary>
    public async Task<List<CheckAnswersResult>> CheckAsync(int examModuleId, string path)
    {
        // Station codes and module exam date that folder names are filtered by.
        var examInfo = await GetExamInfoAsync(examModuleId);
        var searchDir = Path.Combine(path, _exportSettings.ExportAnswerFolderName);
        var result = new List<CheckAnswersResult>();
        if (Directory.Exists(searchDir))
        {
            foreach (var dir in Directory.GetDirectories(searchDir))
            {
                var m = ExamFolder.Match(Path.GetFileName(dir));
                // Region and station are compared as integers, so leading zeros do not matter,
                // while the date is compared as yyyyMMdd text; subject, auditorium and computer
                // are not filtered.
                if (!m.Success || int.Parse(m.Groups["region"].Value) != examInfo.RegionCode
                               || int.Parse(m.Groups["station"].Value) != examInfo.StationCode
                               || m.Groups["date"].Value != $"{examInfo.ExamDate:yyyyMMdd}")
                    continue;

                result.Add(await CheckFolderAsync(dir, m));
            }
        }

        // A missing answer folder and one with no matching folders both end here as an exception,
        // not an empty list.
        if (result.Count == 0)
            throw new InvalidOperationException("Ответы не найдены. Выберите другой флеш-накопитель для проверки сохранённых ответов");

        return result.OrderBy(i => i.SubjectCode).ThenBy(i => i.AuditoriumCode).ThenBy(i => i.ComputerNumber).ToList();
    }

    /// <summary>
    /// One package per exam date, subject and auditorium: the answer files and headers of its
    /// folders, serialized and encrypted for the certificates of the certificate package, then a
    /// cover document per region, station, date and subject. Returns the first cover document.
    /// </summary>
    public async Task<File> PackAsync(int examModuleId, List<ExportPackageParams> packageParams, string targetPath)
    {
        // One timestamp for every package's CreateDate and file name in this call.
        var now = DateTime.Now;
        var station = await _settingsService.GetStationAsync();
        var certs = await _certificatePackageService.GetCertificatesAsync();
        // Packages are encrypted for these certificates, so a null or empty set stops the export
        // before any folder or file is created.
        if (certs is null || !certs.Any())
            throw new InvalidOperationException("Выполните загрузку пакета с сертификатами специалистов РЦОИ и повторите экспорт с использованием токена члена ГЭК.");

        // File names of packages written so far mapped to their packages; cover documents are
        // built only from these, and packages written before a failure stay on disk.
        var exported = new Dictionary<string, DataPackage>();
        try
        {
            var keyAuditoriums = await _symmetricKeyService.GetKeyAuditoriumsAsync(examModuleId);
            var subjects = await _scheduleManager.GetSubjectsAsync();
            var exportFolder = Path.Combine(targetPath, ExportFolderName);
            Directory.CreateDirectory(exportFolder);

            // Region and station are in the key too, so params differing there give separate
            // packages even for the same date, subject and auditorium.
            foreach (var group in packageParams.GroupBy(p => new { p.ExamDate, p.SubjectCode, p.RegionCode, p.StationCode, p.AuditoriumCode }))
            {
                // First throws InvalidOperationException when the schedule lacks the subject, and
                // that exception type is rethrown unchanged below.
                var subject = subjects.First(s => s.SubjectCode == group.Key.SubjectCode);
                // ExamDate is kept as dd.MM.yyyy text, the format the cover step here and
                // GetOldPackagesOrCoverDocsAsync parse back.
                var package = new DataPackage
                {
                    File = TypeFile.Voice,
                    ExamType = _configurationService.ExamType,
                    CreateDate = now,
                    SubjectName = subject.SubjectName,
                    SubjectCode = subject.SubjectCode,
                    ExamDate = $"{group.Key.ExamDate:dd.MM.yyyy}",
                    RegionCode = group.Key.RegionCode,
                    StationCode = group.Key.StationCode
                };
                package.Auditorium.Add(new VoiceAuditoryPackage
                {
                    AuditoryCode = group.Key.AuditoriumCode,
                    ParticipantCount = keyAuditoriums
                        .FirstOrDefault(a => a.Code == group.Key.AuditoriumCode && a.SubjectCode == group.Key.SubjectCode)?.ParticipantCount,
                    WorksCount = group.Sum(p => p.WorkCount),
                    Answers = group.SelectMany(p => p.AudioFiles).Select(a => new AnswerItem
                    {
                        Number = a.Order,
                        KimNumber = a.KimNumber,
                        ComputerNumber = a.ComputerNumber,
                        FileName = a.FileName,
                        Size = a.Length,
                        StartTime = a.StartTime,
                        Duration = a.Duration,
                        IsMissing = a.IsMissing
                    }).ToList()
                });

                // Entries are keyed folder/file, so same-named files from different computers'
                // folders stay apart; a repeated key overwrites the earlier bytes.
                var files = new Dictionary<string, byte[]>();
                foreach (var param in group)
                {
                    var folder = Path.GetFileName(param.WorkingDir);
                    // Missing answers are skipped and header.xd is always added; a file that
                    // cannot be read fails the whole export with the general error below.
                    foreach (var name in param.AudioFiles.Where(a => !a.IsMissing).Select(a => a.FileName).Append("header.xd"))
                        files[$"{folder}/{name}"] = await System.IO.File.ReadAllBytesAsync(Path.Combine(param.WorkingDir, name));
                }

                package.DataPackageItem.Add(new DataPackageItem
                {
                    Data = _cryptoService.EncryptMessage(_serializer.Serialize(files), certs),
                    SubjectCode = group.Key.SubjectCode,
                    AuditoryCode = group.Key.AuditoriumCode,
                    FileName = "answers",
                    WithEncryption = true
                });

                // For region 5, station 12, subject 3 named Abcdef, auditorium 7, works 4 and 6
                // and computer 1 the name is
                // VOICE_05_0012_{date}_03-ABC_0007_RC10_001_{time}.vbnk; a subject name under
                // three characters throws on the slice.
                var packageFileName = Path.Combine(exportFolder,
                    $"VOICE_{package.RegionCode:00}_{package.StationCode:0000}_{group.Key.ExamDate:yyyyMMdd}_{package.SubjectCode:00}-{package.SubjectName[..3].ToUpper()}_{group.Key.AuditoriumCode:0000}_RC{group.Sum(p => p.WorkCount):00}_{station.ComputerNumber:000}_{now:yyyyMMdd_HHmmss}{PackageExtension}");
                await using (var file = new FileStream(packageFileName, FileMode.Create, FileAccess.Write))
                    _packageSerialiser.Serialize(package, file);

                exported.Add(packageFileName, package);
            }
        }
        catch (InvalidOperationException)
        {
            // InvalidOperationException, such as a subject missing from the schedule, reaches the
            // caller unchanged.
            throw;
        }
        catch (Exception e)
        {
            // Any other failure is logged with its details and replaced by a generic message that
            // carries no inner exception.
            _logger.LogError(e, "Ошибка формирования пакета ответов");
            throw new Exception("В процессе формирования пакета ответов произошла ошибка");
        }

        // Cover documents are made outside the try, so their failures reach the caller unwrapped.
        var regions = await _scheduleManager.GetRegionsAsync();
        var blanks = new List<string>();
        // One cover document per region, station, date and subject, built from all packages of
        // that group.
        foreach (var group in exported.GroupBy(p => new { p.Value.RegionCode, p.Value.StationCode, p.Value.ExamDate, p.Value.SubjectCode }))
        {
            // Each package is mapped to a VoicePackage keyed by its file name; a region missing
            // from the list gets an empty name, not null.
            var packages = group.ToDictionary(p => p.Key, p => _mapper.Map<VoicePackage>(p.Value));
            foreach (var package in packages.Values)
                package.RegionName = regions.FirstOrDefault(r => r.RegionCode == package.RegionCode)?.RegionName ?? string.Empty;

            // The dd.MM.yyyy text set on the packages is parsed back to write the date as yyyyMMdd
            // in the file name.
            var examDate = DateTime.ParseExact(group.Key.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            var blankFileName = Path.Combine(targetPath, ExportFolderName,
                $"Blank_VOICE_{group.Key.RegionCode:00}_{group.Key.StationCode:0000}_{examDate:yyyyMMdd}.pdf");
            _fileSaver.Save(blankFileName, _reportService.GenerateVoiceCoverDocument(packages));
            blanks.Add(blankFileName);
        }

        // Only the first cover document's name is returned; the others stay in the same folder,
        // and with no packageParams no blank exists and First throws.
        return new File { Name = blanks.First() };
    }

    /// <summary>
    /// The packages of this station, subject and exam date (unreadable ones too) and the cover
    /// documents of this station and exam date in the export folder.
    /// </summary>
    public async Task<List<ExportItem>> GetOldPackagesOrCoverDocsAsync(int examModuleId, string path)
    {
        var examInfo = await GetExamInfoAsync(examModuleId);
        var folder = Path.Combine(path, ExportFolderName);
        var result = new List<ExportItem>();
        // Without an export folder there is nothing to offer for deletion, so the list is empty.
        if (!Directory.Exists(folder))
            return result;

        // Only .vbnk files directly in the folder; subfolders are not searched.
        foreach (var fileName in Directory.GetFiles(folder, "*" + PackageExtension))
        {
            var item = new ExportItem { FileName = Path.GetFileName(fileName), FullFileName = fileName };
            try
            {
                using var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // Reads only the package metadata, not the encrypted answers.
                var package = _packageSerialiser.ReadDataPackageMetadata(fs);
                item.RegionCode = package.RegionCode;
                item.StationCode = package.StationCode;
                item.SubjectCode = package.SubjectCode;
                item.ExamDate = DateTime.ParseExact(package.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                // A readable package of another region, station, subject or date is skipped, since
                // continue leaves before the Add below.
                if (item.RegionCode != examInfo.RegionCode || item.StationCode != examInfo.StationCode
                    || item.SubjectCode != examInfo.SubjectCode || item.ExamDate != examInfo.ExamDate)
                    continue;
            }
            catch (Exception e)
            {
                // An unreadable package, or one whose date text does not parse, still falls
                // through to Add with whatever fields were set before the failure, so it can be
                // deleted too.
                _logger.LogWarning(e, $"Не удалось прочитать пакет {fileName}");
            }

            result.Add(item);
        }

        // Covers are matched by region, station and date from the name only, so covers of any
        // subject on that date are included with SubjectCode left unset.
        foreach (var fileName in Directory.GetFiles(folder, "*.pdf"))
        {
            var m = CoverDoc.Match(Path.GetFileName(fileName));
            if (m.Success && int.Parse(m.Groups["region"].Value) == examInfo.RegionCode
                          && int.Parse(m.Groups["station"].Value) == examInfo.StationCode
                          && m.Groups["date"].Value == $"{examInfo.ExamDate:yyyyMMdd}")
                result.Add(new ExportItem
                {
                    RegionCode = examInfo.RegionCode, StationCode = examInfo.StationCode, ExamDate = examInfo.ExamDate,
                    FileName = Path.GetFileName(fileName), FullFileName = fileName
                });
        }

        return result;
    }

    /// <summary>
    /// Deletes each item, directories with their contents; a failure is logged and the remaining
    /// items are still tried.
    /// </summary>
    public void DeleteOldFiles(List<ExportItem> items)
    {
        foreach (var item in items)
        {
            try
            {
                if (item.IsDirectory)
                    Directory.Delete(item.FullFileName, true);
                else
                    System.IO.File.Delete(item.FullFileName);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Can't remove file {item.FullFileName}.");
            }
        }
    }

    /// <summary>
    /// Codes come from the folder name match; subject name, work count and files come from the
    /// decrypted header and the files beside it.
    /// </summary>
    private async Task<CheckAnswersResult> CheckFolderAsync(string dir, Match folder)
    {
        // Filled before the header is read, so even an unreadable folder reports its codes.
        var result = new CheckAnswersResult
        {
            WorkingDir = dir,
            RegionCode = int.Parse(folder.Groups["region"].Value),
            SubjectCode = int.Parse(folder.Groups["subject"].Value),
            ExamDate = DateTime.ParseExact(folder.Groups["date"].Value, "yyyyMMdd", CultureInfo.InvariantCulture),
            StationCode = int.Parse(folder.Groups["station"].Value),
            AuditoriumCode = int.Parse(folder.Groups["auditorium"].Value),
            ComputerNumber = int.Parse(folder.Groups["computer"].Value)
        };

        Exam exam;
        try
        {
            exam = await _headerCryptoService.DecryptAsync(Path.Combine(dir, "header.xd"));
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, $"Не удалось прочитать заголовок в {dir}");
            exam = null;
        }

        // A thrown error and a null result both count as unreadable; Success is not set and no
        // files are checked.
        if (exam is null)
        {
            result.Reason = "Файл не читается";
            return result;
        }

        result.SubjectName = exam.SubjectName;
        result.WorkCount = exam.Persons.Count;
        // One entry per record of each person, with ComputerNumber from the header rather than the
        // folder name; Duration is Samples / Rate seconds, e.g. 480000 samples at 16000 give 30,
        // and a zero or negative rate leaves it null.
        result.AudioFiles = exam.Persons.SelectMany(p => p.Records.Select(r =>
        {
            var file = new FileInfo(Path.Combine(dir, r.FileName));
            return new AudioFileInfo
            {
                FileName = r.FileName,
                Order = r.Id,
                KimNumber = p.KimNumber,
                ComputerNumber = exam.ComputerNumber,
                Length = file.Exists ? file.Length : 0,
                IsMissing = !file.Exists,
                IsFailed = file.Exists && System.IO.File.ReadAllBytes(file.FullName).GetSHA256Hash() != r.Hash,
                StartTime = r.StartTime,
                Duration = r.Rate > 0 ? TimeSpan.FromSeconds(r.Samples / r.Rate) : null
            };
        })).ToList();
        // A folder passes only when no file is missing and no hash differs; a header with no
        // records passes with an empty list.
        result.Success = !result.AudioFiles.Any(a => a.IsMissing || a.IsFailed);
        result.Reason = result.Success ? "Успешно" : "Отсутствуют или повреждены файлы ответов";
        return result;
    }

    /// <summary>
    /// Maps the station first, then maps the exam module onto that same ExamInfo, so module values
    /// win for members both sources map.
    /// </summary>
    private async Task<ExamInfo> GetExamInfoAsync(int examModuleId)
    {
        var examInfo = _mapper.Map<ExamInfo>(await _settingsService.GetStationAsync());
        return _mapper.Map(await _examModulesService.GetExamModuleAsync(examModuleId), examInfo);
    }
}
