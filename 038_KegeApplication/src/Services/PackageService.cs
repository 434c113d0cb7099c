/*
 * Reads encrypted exam answer files from a drive, checks them against the station's current exam,
 * and packs them into encrypted .kbnk packages with PDF cover documents; it also finds earlier
 * export files so they can be deleted. PackAsync reads every selected answer file through
 * ReadAnswerFileAsync and groups the files by date, subject, region, station and auditorium. For
 * each group it builds an archive with CreateTrbFile and CreateMetadata, encrypts it for the
 * loaded certificates, and serializes it into the export folder. GenerateCoverDocsAsync then
 * writes one PDF per region, station, date and subject. CheckAsync walks the answer subfolders
 * through CheckFolderAsync, and GetOldExportFiles lists matching .kbnk and PDF files. The
 * _subjects field is shared state: CheckAsync and PackAsync load it before the code that looks
 * subjects up in it.
 */
using AutoMapper;
using Crypto.Application.Contracts.Exceptions;
using Crypto.Application.Contracts.Services;
using Data.Transfer.Enities;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Services;
using Kege.Application.Contracts.Models.Export;
using Kege.Application.Contracts.Models.Export.CoverDocs;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Models.Export;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Kim.Serializer.Serializer;
using Kim.Serializer.SimpleDecrypt;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Scheduler.Core.Async;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts;
using SymmetricKeys.Application.Contracts.Services;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Region = Scheduler.Core.Entities.Region;
using File = Shared.Application.Contracts.Models.File;
using ICertificatePackageService = ExamManagement.Domain.Shared.Services.ICertificatePackageService;

namespace Kege.Application.Services;

public class PackageService : IPackageService
{
    /// <summary>
    /// Matches cover document names such as "Blank_KEGE_05_0123_" followed by an eight-digit
    /// yyyyMMdd date and ".pdf". The inline (?i)…(?-i) makes only the extension case-insensitive.
    /// </summary>
    private static readonly string Blank_Pattern = "^Blank_KEGE_(?<region>\\d{2})_(?<ppe>\\d{4})_(?<examDate>\\d{8})(?i).pdf(?-i)$";
    private readonly ICertificatePackageService _certificatePackageService;
    private readonly IServiceProvider _serviceProvider;
    private readonly IConfigurationService _configurationService;
    private readonly IExamModulesService _examModulesService;
    /// <summary>
    /// The name is "PPE_Results_" plus the upper-cased configured exam type. The writers
    /// (GetExportFolderFullName, GetBlankFileName) and the readers (GetKbnkFiles, GetBlank) all use
    /// it, so they agree on the folder.
    /// </summary>
    private readonly string _exportFolderName;
    private readonly IFileSaver _fileSaver;
    private readonly ILogger<PackageService> _logger;
    private readonly IMapper _mapper;
    private readonly IReportService _reportService;
    private readonly IScheduleManager _scheduleManager;
    private readonly IExportSettings _exportSettings;
    private readonly IBSerializer _serializer;
    private readonly ISettingsService _settingsService;
    private readonly ISymmetricKeyService _symmetricKeyService;
    /// <summary>
    /// Reloaded from the scheduler on every CheckAsync and PackAsync call. Lookups use First, so an
    /// answer whose subject code is not in this list throws.
    /// </summary>
    private List<Scheduler.Core.Entities.Subject> _subjects;
    /// <summary>
    /// Matches answer folder names like "05-02-" plus an eight-digit date plus "-0123-0045".
    /// CheckFolderAsync reads only the region, stationCode and examDate groups.
    /// </summary>
    private readonly string _pattern = "^(?<region>\\d{2})-(?<subjectCode>\\d{2})-(?<examDate>\\d{8})-(?<stationCode>\\d{4})-(?<auditoriumCode>\\d{4})$";

    public PackageService(
        IServiceProvider serviceProvider,
        IConfigurationService configurationService,
        ICertificatePackageService certificatePackageService,
        ISymmetricKeyService symmetricKeyService,
        IScheduleManager scheduleManager,
        IExportSettings exportSettings,
        IReportService reportService,
        IFileSaver fileSaver,
        ILogger<PackageService> logger,
        IExamModulesService examModulesService,
        ISettingsService settingsService,
        IBSerializer serializer,
        IMapper mapper)
    {
        _serviceProvider = serviceProvider;
        _configurationService = configurationService;
        _certificatePackageService = certificatePackageService;
        _symmetricKeyService = symmetricKeyService;
        _scheduleManager = scheduleManager;
        _exportSettings = exportSettings;
        _reportService = reportService;
        _fileSaver = fileSaver;
        _logger = logger;
        _examModulesService = examModulesService;
        _settingsService = settingsService;
        _serializer = serializer;
        _mapper = mapper;
        _exportFolderName = $"PPE_Results_{_configurationService.ExamType.ToString().ToUpper()}";
    }

    /// <summary>
    /// Returns matching .kbnk packages first, then matching cover PDFs, both as KegeExportItem.
    /// Each kind is filtered against the station's region, station code and exam date.
    /// </summary>
    public async Task<List<KegeExportItem>> GetOldExportFiles(int examModuleId, string drivePath)
    {
        ExamManagement.Application.Contracts.Models.Station station = await _settingsService.GetStationAsync();
        ExamManagement.Application.Contracts.Models.ExamModule examModuleInfo = await _examModulesService.GetExamModuleAsync(examModuleId);

        ExamInfo examInfo = _mapper.Map<ExamInfo>(station);
        // Mapping onto the existing instance layers the module's fields over those already filled
        // from the station, so examInfo carries both.
        examInfo = _mapper.Map(examModuleInfo, examInfo);

        List<KegeExportItem> result = new List<KegeExportItem>();
        result.AddRange(GetKbnkFiles(drivePath, examInfo));
        result.AddRange(GetBlank(drivePath, examInfo));

        return result;
    }

    /// <summary>
    /// Each file is deleted on its own. A failure is logged and the loop goes on with the remaining
    /// items, so one locked file does not stop the rest.
    /// </summary>
    public void DeleteOldExportFiles(List<KegeExportItem> items)
    {
        foreach (KegeExportItem item in items)
        {
            try
            {
                System.IO.File.Delete(item.FullFileName);
            }
            catch
            {
                _logger.LogError($"Can't remove file {item.FullFileName}.");
            }
        }
    }

    /// <summary>
    /// Throws InvalidOperationException when the answer folder is missing or no folder yields any
    /// entries. An unreadable file still counts as an entry, with Success false, so it does not
    /// cause that exception.
    /// </summary>
    public async Task<List<KegeCheckAnswersResult>> CheckAsync(int examModuleId, string path)
    {
        ExamManagement.Application.Contracts.Models.Station station =await _settingsService.GetStationAsync();
        ExamManagement.Application.Contracts.Models.ExamModule examModuleInfo = await _examModulesService.GetExamModuleAsync(examModuleId);
        ExamInfo examInfo = _mapper.Map<ExamInfo>(station);
        examInfo = _mapper.Map(examModuleInfo, examInfo);

        // Must run before CheckFolderAsync, which looks up subjects in this field.
        _subjects = await _scheduleManager.GetSubjectsAsync();

        string searchDir = System.IO.Path.Combine(path, _exportSettings.ExportAnswerFolderName);

        if (!Directory.Exists(searchDir))
        {
            ThrowExamNotFoundException();
        }

        string[] subDirectories = Directory.GetDirectories(searchDir);
        List<KegeCheckAnswersResult> result = new List<KegeCheckAnswersResult>();

        foreach (string dir in subDirectories)
        {
            List<KegeCheckAnswersResult> items = await CheckFolderAsync(dir, examInfo);

            if (items.Any())
            {
                result.AddRange(items);
            }
        }

        if (result.Count == 0)
        {
            ThrowExamNotFoundException();
        }

        // Results are sorted by subject, then auditorium, then computer number, so the files from
        // different subfolders appear as one ordered list.
        result = result.OrderBy(i => i.SubjectCode).ThenBy(i => i.AuditoriumCode).ThenBy(i => i.ComputerNumber).ToList();

        return result;
    }

    /// <summary>
    /// An InvalidOperationException passes through unchanged. Any other exception inside the
    /// packing loop is logged and replaced by a generic exception. Cover documents are built only
    /// after every package file is written.
    /// </summary>
    public async Task<File> PackAsync(int examModuleId, List<KegeExportPackageParams> packageParams, string targetPath)
    {
        // Captured once, so every .kbnk written in one call carries the same timestamp suffix.
        // Each package's CreateDate reads the clock again.
        var now = DateTime.Now;
        ExamManagement.Application.Contracts.Models.Station examModuleInfo = await _settingsService.GetStationAsync();
        _logger.LogDebug("try to get certificatePackageService.GetCertificatesAsync");
        List<X509Certificate2> certs = await _certificatePackageService.GetCertificatesAsync();

        // Without certificates there is no recipient to encrypt for, so the export stops before
        // any file is read.
        if (certs is null || !certs.Any())
        {
            throw new InvalidOperationException("Выполните загрузку пакета с сертификатами специалистов РЦОИ и повторите экспорт с использованием токена члена ГЭК.");
        }

        Dictionary<string, DataPackage> exported = new Dictionary<string, DataPackage>();

        try
        {
            _logger.LogDebug("try to resolve cryptoSerivce");
            ICryptoService cryptoService = GetCryptoService();
            X509Certificate2 tokenCert = cryptoService.GetCertificate();
            // A certificate whose key algorithm differs from the one on the token certificate is
            // rejected before any answer file is read or written.
            List<X509Certificate2> wrongCerts = certs
                .Where(x => x.GetKeyAlgorithm() != tokenCert.GetKeyAlgorithm())
                .ToList();

            List<SymmetricKeys.Application.Contracts.Models.SymmetricKeyAuditorium> keyAuditoriums =
                await _symmetricKeyService.GetKeyAuditoriumsAsync(examModuleId);

            if (wrongCerts.Any())
            {
                throw new CertificatePackageKeyAlgorithmException(wrongCerts);
            }
            _subjects = await _scheduleManager.GetSubjectsAsync();
            List<AnswerFile> answers = new List<AnswerFile>();

            foreach (KegeExportPackageParams packageParam in packageParams)
            {
                // A file that cannot be opened, decrypted or deserialized comes back as null and
                // is left out without notice.
                AnswerFile answer = await ReadAnswerFileAsync(packageParam.FullFileName);

                if (answer is not null)
                {
                    answers.Add(answer);
                }
            }

            // Each distinct date, subject, region, station and auditorium combination becomes one
            // .kbnk file. For example, 12 answer files from two auditoriums of one subject give
            // two packages.
            var examGroups =
                answers.GroupBy(p => new { p.WorkstationExam.ExamDate, p.WorkstationExam.SubjectCode, p.WorkstationExam.RegionCode, p.WorkstationExam.StationCode, p.WorkstationExam.AuditoriumNumber },
                        p => p).ToList();

            foreach (var group in examGroups)
            {
                Scheduler.Core.Entities.Subject subject = _subjects.First(s => s.SubjectCode == group.Key.SubjectCode);
                // The answer file stores its date as dd.MM.yyyy. Any other format throws here and
                // surfaces as the generic export error.
                DateTime examDate = DateTime.ParseExact(group.Key.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);

                // The auditorium is matched on both code and subject. If none matches,
                // ParticipantCount stays null.
                SymmetricKeys.Application.Contracts.Models.SymmetricKeyAuditorium auditory = keyAuditoriums
                    .Where(a => a.Code == group.Key.AuditoriumNumber)
                    .FirstOrDefault(a => a.SubjectCode == group.Key.SubjectCode);

                // Place is zero-padded to three digits, so place 7 becomes "007".
                KegeAuditoryPackage auditoryPackage = new KegeAuditoryPackage()
                {
                    AuditoryCode = group.Key.AuditoriumNumber,
                    ParticipantCount = auditory?.ParticipantCount,
                    WorksCount = group.Count(),
                    AnswerPackages = group.Select(a => new AnswerPackage()
                    {
                        FileName = a.FullFileName,
                        AnswersCount = a.WorkstationExam.AnswersCount,
                        KimNumber = a.WorkstationExam.Variant.ToString(),
                        ComputerNumber = a.WorkstationExam.Place.ToString("000"),
                        CheckSum = a.WorkstationExam.CheckSum,
                        Size = a.Size
                    }).ToList()
                };

                DataPackage package = new DataPackage()
                {
                    File = TypeFile.Kege,
                    CreateDate = DateTime.Now,
                    SubjectName = subject.SubjectName,
                    SubjectCode = subject.SubjectCode,
                    ExamDate = $"{examDate:dd.MM.yyyy}",
                    RegionCode = group.Key.RegionCode,
                    StationCode = group.Key.StationCode
                };

                package.Auditorium.Add(auditoryPackage);

                byte[] trbFile = CreateTrbFile(group);

                _logger.LogDebug("try to encrypt trb");
                // The archive is encrypted for all loaded certificates at once. A null result is
                // treated as failure.
                byte[] encTrb = GetCryptoService().EncryptMessage(trbFile, certs);

                if (encTrb is null)
                {
                    throw new Exception("Ошибка экспорта ответов");
                }

                package.DataPackageItem = new List<DataPackageItem>(new DataPackageItem[]
                {
                    new()
                    {
                        Data = encTrb, SubjectCode = group.Key.SubjectCode, FileName = "mock", IsZip = false,
                        WithEncryption = true
                    }
                });

                string fullPath = GetExportFolderFullName(targetPath);
                // For region 5, station 123, subject 2 named "Inf…", auditorium 45, 12 works and
                // computer 3 this yields
                // "KEGE_05_0123_<yyyyMMdd>_02-INF_0045_RC12_003_<yyyyMMdd_HHmmss>.kbnk". A subject
                // name shorter than three characters makes Substring throw.
                string packageFileName = Path.Combine(fullPath,
                    $"KEGE_{package.RegionCode:00}_{package.StationCode:0000}_{examDate:yyyyMMdd}_{package.SubjectCode:00}-{package.SubjectName.Substring(0, 3).ToUpper()}_{group.Key.AuditoriumNumber:0000}_RC{group.Count():00}_{examModuleInfo.ComputerNumber:000}_{now:yyyyMMdd_HHmmss}.kbnk");

                await using (FileStream file = new FileStream(packageFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                {
                    _logger.LogDebug("serialize data package");
                    GetDataPackageSerializer().Serialize(package, file);
                }

                // Maps each written package path to its package. GenerateCoverDocsAsync uses it to
                // build the cover PDFs.
                exported.Add(packageFileName, package);
            }
        }
        catch (System.InvalidOperationException)
        {
            throw;
        }
        catch (Exception e)
        {
            _logger.LogError(e.ToString());
            throw new Exception("В процессе формирования пакета ответов произошла ошибка");
        }

        // Runs outside the try block, so cover document errors reach the caller without being
        // wrapped.
        List<string> dir = await GenerateCoverDocsAsync(exported, targetPath);

        // No readable answers means no groups, so no PDFs are produced and this exception is
        // raised. Otherwise the first PDF path is returned.
        if (dir.Count == 0)
        {
            throw new InvalidOperationException("Нет ответов для экспорта");
        }

        return new File()
        {
            Name = dir.First()
        };
    }

    /// <summary>
    /// Resolved from the container on each call. A missing registration becomes an
    /// InvalidOperationException, which PackAsync rethrows unchanged.
    /// </summary>
    private ICryptoService GetCryptoService()
    {
        var cryptoService = _serviceProvider.GetService<ICryptoService>();

        if (cryptoService is null)
        {
            throw new InvalidOperationException("Can't resolve ICryptoService");
        }

        return cryptoService;
    }

    /// <summary>
    /// Resolved on each call. It is used both to write packages in PackAsync and to read metadata
    /// in ReadMetadataFromPackage.
    /// </summary>
    private IDataPackageSerialiser GetDataPackageSerializer()
    {
        var service = _serviceProvider.GetService<IDataPackageSerialiser>();

        if (service is null)
        {
            throw new InvalidOperationException("Can't resolve IDataPackageSerialiser");
        }

        return service;
    }

    /// <summary>
    /// Returns an empty list when the folder name does not match _pattern or names another region,
    /// station or date. Otherwise it returns one entry for every top-level file, readable or not.
    /// </summary>
    private async Task<List<KegeCheckAnswersResult>> CheckFolderAsync(string dir, ExamInfo examInfo)
    {
        List<KegeCheckAnswersResult> result = new List<KegeCheckAnswersResult>();
        Match m = Regex.Match(Path.GetFileName(dir), _pattern);

        if (!m.Success)
        {
            return result;
        }

        // The regex captures zero-padded digit strings, so "05" parses to 5 and compares with the
        // integer codes in examInfo.
        int region = int.Parse(m.Groups["region"].Value);
        int stationCode = int.Parse(m.Groups["stationCode"].Value);

        if (!DateTime.TryParseExact(m.Groups["examDate"].Value, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime examDate))
        {
            // An eight-digit value that is not a valid date becomes MinValue. The folder is then
            // skipped unless examInfo's date is also MinValue.
            examDate = DateTime.MinValue;
        }

        if (examInfo.RegionCode != region || examInfo.StationCode != stationCode || examInfo.ExamDate != examDate)
        {
            return result;
        }

        List<string> files = Directory.GetFiles(dir, "*", SearchOption.TopDirectoryOnly).ToList();
        KegeCheckAnswersResult ra;

        foreach (string answerFile in files)
        {
            AnswerFile answer = await ReadAnswerFileAsync(answerFile);
            ra = new KegeCheckAnswersResult
            {
                FileName = Path.GetFileName(answerFile),
                FullFileName = answerFile
            };

            if (answer is not null)
            {
                // Throws if the file's subject code is missing from _subjects. That exception is
                // not caught here and reaches the CheckAsync caller.
                Scheduler.Core.Entities.Subject subject = _subjects.First(s => s.SubjectCode == answer.WorkstationExam.SubjectCode);

                ra.SubjectCode = subject.SubjectCode;
                ra.SubjectName = subject.SubjectName;
                ra.RegionCode = answer.WorkstationExam.RegionCode;
                ra.StationCode = answer.WorkstationExam.StationCode;
                ra.AuditoriumCode = answer.WorkstationExam.AuditoriumNumber;
                ra.ComputerNumber = answer.WorkstationExam.Place;
                ra.ExamDate = answer.WorkstationExam.ExamDate;
                ra.Success = true;
                ra.Reason = "Успешно";
            }
            else
            {
                ra.Success = false;
                ra.Reason = "Файл не читается";
            }

            result.Add(ra);
        }

        return result;
    }

    /// <summary>
    /// Groups the written packages by region, station, date and subject and writes one PDF per
    /// group. Each region name is looked up from the scheduler. A generation failure is logged and
    /// rethrown, and any PDFs already saved stay on disk.
    /// </summary>
    private async Task<List<string>> GenerateCoverDocsAsync(Dictionary<string, DataPackage> collection, string targetPath)
    {
        List<string> blanks = new List<string>();
        var groups = collection
            .GroupBy(
                x => new
                {
                    x.Value.RegionCode,
                    x.Value.StationCode,
                    x.Value.ExamDate,
                    x.Value.SubjectCode
                },
                y => new
                {
                    y.Value,
                    y.Key
                });
        List<Region> regions = await _scheduleManager.GetRegionsAsync();

        foreach (var a in groups)
        {
            // ExamDate here is the dd.MM.yyyy string that PackAsync put on the package.
            string blankFileName = GetBlankFileName(a.Key.RegionCode, a.Key.StationCode, DateTime.ParseExact(a.Key.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture), a.Key.SubjectCode, targetPath);
            string blankDir = Path.GetDirectoryName(blankFileName);

            // Keys are the .kbnk paths and values the mapped KegePackage models. The logged error
            // message lists these keys.
            Dictionary<string, KegePackage> packages = a
                .ToList()
                .ToDictionary(i => i.Key, i => _mapper.Map<KegePackage>(i.Value));

            foreach (var (key, value) in packages)
            {
                // A region code the scheduler does not know leaves RegionName empty rather than
                // null.
                value.RegionName = regions.FirstOrDefault(r => r.RegionCode == value.RegionCode)?.RegionName ?? string.Empty;
            }

            if (!Directory.Exists(blankDir))
            {
                // GetDirectoryName gives null for a root path, and that case throws here instead
                // of creating a directory.
                Directory.CreateDirectory(blankDir ?? throw new InvalidOperationException($"Не удалось определить директорию из пути {blankFileName}"));
            }

            try
            {
                byte[] blank = _reportService.GenerateKegeCoverDocument(packages);
                _fileSaver.Save(blankFileName, blank);
            }
            catch (Exception e)
            {
                _logger.LogError(e,$"Error generating report for {blankFileName}. Packages: {string.Join(", ", packages.Keys)}");

                throw;
            }

            blanks.Add(blankFileName);
        }

        return blanks;
    }

    /// <summary>
    /// Each entry is named after the answer file plus ".xml". A second file with the same name is
    /// skipped, so the first one wins.
    /// </summary>
    private byte[] CreateTrbFile(IEnumerable<AnswerFile> exams)
    {
        Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        foreach (AnswerFile exam in exams)
        {
            if (!files.ContainsKey($"{Path.GetFileName(exam.FullFileName)}.xml"))
            {
                files.Add($"{Path.GetFileName(exam.FullFileName)}.xml", XSerializer.Serialize(exam.WorkstationExam));
            }
        }

        // The argument is evaluated before this Add, so the metadata lists an MD5 for every answer
        // entry but not for itself.
        files.Add("metadata.xml", CreateMetadata(files));

        return _serializer.Serialize(files);
    }

    /// <summary>
    /// Each archive entry is recorded with its name and the hash that GetMd5Hash computes over its
    /// bytes.
    /// </summary>
    private byte[] CreateMetadata(IEnumerable<KeyValuePair<string, byte[]>> files)
    {
        AnswerPack model = new AnswerPack();

        foreach (KeyValuePair<string, byte[]> file in files)
        {
            model.Items.Add(new Kege.Domain.Shared.Models.Export.AnswerFile()
            {
                Name = file.Key,
                Md5 = file.Value.GetMd5Hash()
            });
        }

        // The AnswerPack XML is stored as UTF-8 bytes.
        return Encoding.UTF8.GetBytes(XSerializer.SerializeToStr(model));
    }

    /// <summary>
    /// The stream is decrypted with the Decrypt extension and deserialized as WorkstationExam XML.
    /// Any exception yields null, which callers treat as an unreadable file.
    /// </summary>
    private async Task<AnswerFile> ReadAnswerFileAsync(string fullFileName)
    {
        try
        {
            await using FileStream fs = new FileStream(fullFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            WorkstationExam model = XSerializer.Deserialize<WorkstationExam>(fs.Decrypt());

            // Size is the file length in whole kilobytes by integer division, so 2047 bytes give
            // 1.
            return new AnswerFile()
            {
                FullFileName = fullFileName,
                WorkstationExam = model,
                Size = fs.Length / 1024
            };
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// A package whose metadata matches the region, station, subject and date is listed. One that
    /// throws while reading is still listed with zero codes and MinValue, so it can be offered for
    /// deletion. Null metadata is skipped.
    /// </summary>
    private List<Package> GetKbnkFiles(string drivePath, ExamInfo examInfo)
    {
        string exportFolder = Path.Combine(drivePath, _exportFolderName);

        List<Package> result = new List<Package>();

        if (!Directory.Exists(exportFolder))
        {
            return result;
        }

        string[] packageFiles = Directory.GetFiles(exportFolder, "*.kbnk");

        foreach (string packageFile in packageFiles)
        {
            try
            {
                DataPackage package = ReadMetadataFromPackage(packageFile);

                if (package is null)
                {
                    continue;
                }

                // Package dates are stored as dd.MM.yyyy, the same format PackAsync writes.
                DateTime examDate = DateTime.ParseExact(package.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);

                if (examInfo.RegionCode == package.RegionCode
                    && examInfo.StationCode == package.StationCode
                    && examInfo.SubjectCode == package.SubjectCode
                    && examInfo.ExamDate == examDate)
                {
                    result.Add(new Package()
                    {
                        FullFileName = packageFile,
                        FileName = Path.GetFileName(packageFile),
                        Region = package.RegionCode,
                        Ppe = package.StationCode,
                        Subject = package.SubjectCode,
                        ExamDate = examDate
                    });
                }
            }
            catch
            {
                result.Add(new Package()
                {
                    FullFileName = packageFile,
                    FileName = Path.GetFileName(packageFile),
                    Region = 0,
                    Ppe = 0,
                    Subject = 0,
                    ExamDate = DateTime.MinValue
                });
            }
        }

        return result;
    }

    /// <summary>
    /// Matches on the file name alone, by region, station and date, and sets Subject to 0. Names
    /// that fail to parse are skipped silently, unlike in GetKbnkFiles.
    /// </summary>
    private List<Blank> GetBlank(string drivePath, ExamInfo examInfo)
    {
        string blankFolder = Path.Combine(drivePath, _exportFolderName);

        if (!Directory.Exists(blankFolder))
        {
            return new List<Blank>();
        }

        string[] blankFiles = Directory.GetFiles(blankFolder, "*.pdf");
        Regex blankFileRegexp = new Regex(Blank_Pattern);

        List<Blank> result = new List<Blank>();

        foreach (string blankFile in blankFiles)
        {
            try
            {
                Match m = blankFileRegexp.Match(Path.GetFileName(blankFile));

                if (!m.Success)
                {
                    continue;
                }

                var region = Convert.ToInt32(m.Groups["region"].Value);
                var ppe = Convert.ToInt32(m.Groups["ppe"].Value);
                DateTime examDate = DateTime.ParseExact(m.Groups["examDate"].Value, "yyyyMMdd", CultureInfo.InvariantCulture);

                // The comparison has no subject, because the blank name carries none.
                if (examInfo.RegionCode == region && examInfo.StationCode == ppe && examInfo.ExamDate == examDate)
                {
                    result.Add(new Blank()
                    {
                        ExamDate = examDate,
                        FullFileName = blankFile,
                        FileName = Path.GetFileName(blankFile),
                        Region = region,
                        Ppe = ppe,
                        Subject = 0
                    });
                }
            }
            catch { }
        }

        return result;
    }

    /// <summary>
    /// Shared by both "nothing found" exits of CheckAsync so they show the same message.
    /// </summary>
    private void ThrowExamNotFoundException()
    {
        throw new InvalidOperationException("Ответы не найдены. Выберите другой флеш-накопитель для проверки сохранённых ответов");
    }

    /// <summary>
    /// Reads only the package metadata through the serializer. The stream is closed once it
    /// returns.
    /// </summary>
    private DataPackage ReadMetadataFromPackage(string fileName)
    {
        using (FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
            return GetDataPackageSerializer().ReadDataPackageMetadata(fs);
        }
    }

    /// <summary>
    /// Keeps the folder from being nested twice: "E:\" becomes "E:\PPE_Results_X", while
    /// "E:\PPE_Results_X" is kept as it is. The folder is created when missing.
    /// </summary>
    private string GetExportFolderFullName(string targetPath)
    {
        string fullPath = targetPath;

        if (Path.GetFileName(targetPath) == _exportFolderName)
        {
            fullPath = targetPath;
        }
        else
        {
            fullPath = Path.Combine(targetPath, _exportFolderName);
        }

        if (!Directory.Exists(fullPath))
        {
            Directory.CreateDirectory(fullPath);
        }

        return fullPath;
    }

    /// <summary>
    /// Always appends the export folder to targetPath. For region 5 and ppe 123 the file is
    /// "Blank_KEGE_05_0123_&lt;yyyyMMdd&gt;.pdf", which matches Blank_Pattern, so GetBlank can find
    /// it later.
    /// </summary>
    public string GetBlankFileName(int region, int ppe, DateTime examDate, int subjectCode, string targetPath)
    {
        return Path.Combine(targetPath, _exportFolderName,
            $"Blank_KEGE_{region:00}_{ppe:0000}_{examDate:yyyyMMdd}.pdf");
    }

    /// <summary>
    /// Holds one decrypted answer together with its path and size in kilobytes. PackAsync and
    /// CheckFolderAsync use it to build packages and check results.
    /// </summary>
    private class AnswerFile
    {
        public string FullFileName { get; set; }
        public WorkstationExam WorkstationExam { get; set; }
        public long Size { get; set; }
    }
}
