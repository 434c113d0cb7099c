/*
 * Runs one participant's computer-based exam attempt: it loads the exam package into memory,
 * resolves a registration-blank number to a KIM, and keeps one database record per KIM with its
 * tasks and answers. The package must be loaded before FindKimAsync and ReadKimStructure can work.
 * ReadKimStructure must run before GetKimPdf or DownloadAttachment, because only it puts the PDF
 * and attachments into IMemoryCache. Those cache entries share a scope keyed by the exam module,
 * which UnloadInternetPackage invalidates. Tasks are written to the database on the first
 * GetKimStructure call and later merged with stored answers for the UI, the answers hash and the
 * protocol PDF.
 */
using System.Diagnostics;
using System.Text;
using AutoMapper;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Entities;
using Kege.Domain.Shared.Extensions;
using Kege.Domain.Shared.Models;
using Kege.Domain.Shared.Models.Kim;
using Kege.Domain.Shared.Models.Reports;
using Kege.Domain.Shared.Reports;
using Kege.Domain.Shared.Services;
using Kege.Ef;
using Shared.Domain.Contracts;
using Shared.Domain.Contracts.Pdf;
using Shared.Domain.Extensions;
using Kim.Crypto.Interfaces.Exceptions;
using Kim.Entities.Packages;
using Kim.Extension;
using Kim.Integrations.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Reports.Domain.Contracts.Services;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using FullPackage.Domain.Shared.Models;
using FullPackage.Domain.Shared.Services;
using Shared.Application.Contracts.Services;
using Kim.ValidationMessage;

namespace Kege.Application.Services
{
    internal class KegeKimService : IKegeKimService
    {
        private readonly IInternetPackageService _internetPackageService;
        private readonly IFullPackageService _fullPackageService;
        private readonly IMemoryCache _memoryCache;
        private readonly IMapper _mapper;
        private readonly IKimReader _kimReader;
        private readonly IRepository<KegeDbContext> _repository;
        private readonly IPdfBuilder _pdfBuilder;
        private readonly IWorkingDirectoryService _workingDirectoryService;
        private readonly IExamModulesService _examModulesService;
        private readonly IFileSaver _fileSaver;
        private readonly IReportBuilder _reportBuilder;
        private readonly IProtocolAnswersSource _protocolAnswersSource;
        private readonly ILogger<KegeKimService> _logger;
        private readonly ICacheScopeManager _cacheScopeManager;

        public KegeKimService(IInternetPackageService internetPackageService, ILogger<KegeKimService> logger, ICacheScopeManager cacheScopeManager, IMemoryCache memoryCache, IMapper mapper, IKimReader kimReader, IFullPackageService fullPackageService, IRepository<KegeDbContext> repository, IPdfBuilder pdfBuilder, IKegeSoftware kegeSoftware, IWorkingDirectoryService workingDirectoryService, IExamModulesService examModulesService, IFileSaver fileSaver, IReportBuilder reportBuilder, IProtocolAnswersSource protocolAnswersSource)
        {
            _internetPackageService = internetPackageService;
            _kimReader = kimReader;
            _mapper = mapper;
            _memoryCache = memoryCache;
            _fullPackageService = fullPackageService;
            _repository = repository;
            _pdfBuilder = pdfBuilder;
            _workingDirectoryService = workingDirectoryService;
            _examModulesService = examModulesService;
            _fileSaver = fileSaver;
            _reportBuilder = reportBuilder;
            _protocolAnswersSource = protocolAnswersSource;
            _logger = logger;
            _cacheScopeManager = cacheScopeManager;
        }

        /// <summary>
        /// Resolves a blank number to KIM info in three steps: EAN-13 check, lookup in the loaded
        /// package, then find or create the database record. It throws InvalidOperationException
        /// with participant-facing text when the number is malformed, unknown or already finished.
        /// </summary>
        public async Task<KegeKimInfo> FindKimAsync(int examModuleId, string regNumber)
        {
            if (!regNumber.IsValidEan13())
            {
                _logger.LogInformation($"Введён некорректный номер БР {regNumber}");
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("Введён некорректный номер бланка регистрации");
                stringBuilder.AppendLine("<br>Проверьте правильность введённого номера и повторите<br>попытку");
                throw new InvalidOperationException(stringBuilder.ToString());
            }

            var info = _kimReader.FindKim(examModuleId, regNumber);

            if (info is null)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("Введённый номер бланка регистрации не найден");
                stringBuilder.AppendLine("<br>Проверьте правильность введённого номера и повторите попытку.");
                stringBuilder.AppendLine(
                    "Если Вы уверены, что номер введён верно, сообщите об этом организатору в аудитории");
                throw new InvalidOperationException(stringBuilder.ToString());
            }

            // The create call runs only when the lookup by module and KIM number returns null.
            // Entering the same blank again reuses the existing record, so saved tasks and answers
            // survive re-entry.
            var kim = await GetKegeKimAsync(examModuleId, info.KimNumber) ??
                      await CreateKegeKimAsync(examModuleId, info.RegNumber, info.KimNumber, info.Variant);

            // SetConfirmationDate sets IsFinished, so a confirmed attempt cannot be reopened
            // through this method.
            if (kim.IsFinished)
            {
                throw new InvalidOperationException($"По БР №{regNumber} экзамен уже был завершен.");
            }

            // The info object comes from the reader, and it is filled with the database id and
            // agreement date before it is returned.
            info.KegeKimId = kim.Id;

            info.AgreementDate = kim.AgreementDate;

            return info;
        }
        
        /// <summary>
        /// Removes records that FindKimAsync created but that never reached SetKimStartDate,
        /// because StartExamDate is still null. Nothing is saved or logged when no such records
        /// exist.
        /// </summary>
        public async Task DeleteNotStartedAttemptsAsync(int examModuleId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var kimsToDelete = await ctx.KegeKims
                    .Where(k => k.ExamModuleId == examModuleId && k.StartExamDate == null)
                    .ToListAsync();

                if (kimsToDelete.Count > 0)
                {
                    ctx.KegeKims.RemoveRange(kimsToDelete);
                    await ctx.SaveChangesAsync();

                    _logger.LogWarning($"Для модуля {examModuleId} найдено и удалено {kimsToDelete.Count} попыток прохождения экзамена (был введен номер БР, но не был осуществлен переход на начало экзамена).");
                }
            });
        }

        public bool IsKimLoaded(int examModuleId)
        {
            return _kimReader.IsKimLoaded(examModuleId);
        }

        /// <summary>
        /// Returns at once if the reader already holds this module, so repeated calls do not
        /// re-read the package. The system identity must already be cached under
        /// systemIdentity_{examModuleId}. It is checked only after the full package has been read.
        /// </summary>
        public async Task LoadInternetPackageAsync(int examModuleId)
        {
            try
            {
                if (_kimReader.IsKimLoaded(examModuleId))
                    return;

                var internetPackage = await _internetPackageService.GetByExamModuleAsync(examModuleId);

                if (internetPackage is null)
                    throw new InvalidOperationException("Интернет-пакет не загружен");

                var kimPackages =
                    await _fullPackageService.ReadFullPackageAsync(internetPackage.PackageHash, PackageType.Package);

                if (!_memoryCache.TryGetValue($"systemIdentity_{examModuleId}", out int systemId))
                {
                    throw new InvalidOperationException("Ключ доступа к ЭМ не активирован.");
                }

                _kimReader.LoadKimsToMemory(kimPackages, systemId, examModuleId);
            }
            catch (CryptoServiceException e)
            {
                _logger.LogError(e.ToString());
                throw new Exception(KimValidatorMessage.GetByCode(301).ToString());
            }
        }
        
        /// <summary>
        /// Uses the same scope key that LoadMediaToMemory passes to CreateOptions, so the cached
        /// PDFs and attachments of this module are dropped together.
        /// </summary>
        public void UnloadInternetPackage(int examModuleId)
        {
            _cacheScopeManager.Invalidate($"examModuleId:{examModuleId}");
        }

        /// <summary>
        /// Besides mapping the reader's structure, this call refreshes the PDF and attachment cache
        /// entries that GetKimPdf and DownloadAttachment depend on.
        /// </summary>
        public KegeKimStructure ReadKimStructure(int examModuleId, string kimNumber)
        {
            var structure = _kimReader.ReadKim(examModuleId, kimNumber);

            LoadMediaToMemory(examModuleId, structure);

            return _mapper.Map<KegeKimStructure>(structure);
        }

        /// <summary>
        /// Reads the raw PDF cached by ReadKimStructure and runs it through the shared _pdfBuilder:
        /// Load first, then an optional watermark, then ToByteArray. When isOvz is true the PDF is
        /// returned without the KIM-number watermark. The returned file has no Name.
        /// </summary>
        public KegeFile GetKimPdf(int examModuleId, string kimNumber, bool isOvz)
        {
            var data = _memoryCache.TryGetValue($"kege_{examModuleId}_{kimNumber}", out byte[] result)
                ? new KegeFile
                {
                    Data = result
                }
                : null;

            if (data is null)
            {
                throw new InvalidOperationException("В оперативной памяти нет документа");
            }

            _pdfBuilder.Load(data.Data);

            if (!isOvz)
            {
                _pdfBuilder.AddKegeWaterMark(kimNumber);
            }

            return new KegeFile
            {
                Data = _pdfBuilder.ToByteArray()
            };
        }

        /// <summary>
        /// Also re-caches the KIM media through ReadKimStructure. The first call finds no stored
        /// tasks and persists one task per question, so the tasks get database ids. Later calls
        /// reuse those rows, so MergeTasks can attach the ids and any saved answers to the
        /// questions.
        /// </summary>
        public async Task<KegeKimStructure> GetKimStructure(Guid kegeKimId)
        {
            var kegeKim = await GetKegeKimAsync(kegeKimId);

            if (kegeKim is null)
            {
                throw new InvalidOperationException($"В БД нет записей о КИМ");
            }

            var kimStructure = ReadKimStructure(kegeKim.ExamModuleId, kegeKim.KimNumber);

            if (kimStructure is null)
            {
                throw new InvalidOperationException("В оперативной памяти нет КИМ");
            }

            var kegeTasks = kegeKim.KegeTasks.Any()
                ? kegeKim.KegeTasks.ToList()
                : await SaveKimTasksToDb(kegeKimId, kimStructure.Questions);

            kimStructure.Questions = MergeTasks(kegeTasks, kimStructure.Questions);

            return kimStructure;
        }

        /// <summary>
        /// Deletes every answer row of one task. It does nothing when the task has no answers.
        /// </summary>
        public async Task DeleteAnswersByTaskId(Guid taskId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var answers = await ctx.KegeAnswers.Where(a => a.KegeTaskId == taskId).ToListAsync();

                if (answers.Count != 0)
                {
                    ctx.KegeAnswers.RemoveRange(answers);

                    await ctx.SaveChangesAsync();
                }
            });
        }

        /// <summary>
        /// Syncs the stored answers of one task with the incoming list by Id. Stored rows whose Id
        /// is absent from the list are deleted. Incoming items whose Id matches no stored row are
        /// inserted as new rows with their Row, Column and Value, but without their Id. Matching
        /// rows get only their Value updated, and Row and Column are never changed. Example: stored
        /// {A, B} and incoming {B with a new value, C unknown} gives A deleted, B updated and C
        /// inserted. An empty list clears the task.
        /// </summary>
        public async Task SaveTaskAnswer(Guid taskId, List<KegeAnswerValue> answers)
        {
            try
            {
                await _repository.ExecuteAsync(async ctx =>
                {
                    var answersIds = answers.Select(a => a.Id).ToList();
                    var existing = await ctx.KegeAnswers.Where(a => a.KegeTaskId == taskId).ToListAsync();

                    var toAdd = new List<KegeAnswer>();
                    var toDelete = existing.Where(item => !answersIds.Contains(item.Id)).ToList();

                    foreach (var answer in answers)
                    {
                        var exist = existing.FirstOrDefault(x => x.Id == answer.Id);
                        if (exist is null)
                        {
                            toAdd.Add(new KegeAnswer
                            {
                                Row = answer.Row,
                                Column = answer.Column,
                                Value = answer.Value,
                                KegeTaskId = taskId,
                            });
                        }
                        else
                        {
                            if (exist.Value != answer.Value)
                            {
                                exist.Value = answer.Value;
                            }
                        }
                    }

                    // Adds and removals are staged and then committed in one SaveChangesAsync
                    // call.
                    ctx.KegeAnswers.AddRange(toAdd);
                    ctx.KegeAnswers.RemoveRange(toDelete);

                    await ctx.SaveChangesAsync();
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                // Rethrows with the same message and keeps the original as the inner exception
                // after logging it.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Unlike GetKimStructure, this neither caches media nor persists tasks. If no tasks are
        /// stored yet, the questions come back without ids or answers.
        /// </summary>
        public async Task<List<KegeTaskStructure>> GetTasksByKimId(Guid kegeKimId)
        {
            var kegeKim = await GetKegeKimAsync(kegeKimId) ?? throw new InvalidOperationException($"КИМ не найден.");
            var kimInfo = _kimReader.ReadKim(kegeKim.ExamModuleId, kegeKim.KimNumber);
            var questions = _mapper.Map<KegeKimStructure>(kimInfo);

            return MergeTasks(kegeKim.KegeTasks.ToList(),
                questions.Questions);
        }

        /// <summary>
        /// Copies a cached attachment into the KIM's working folder and opens that folder in the
        /// shell. The cache key uses the file argument, while the file on disk is named after
        /// fileName.
        /// </summary>
        public async Task DownloadAttachment(int examModuleId, string kimNumber, string file, string fileName,
            string fileHash)
        {
            _logger.LogInformation($"Чтение прикрепленного файла {fileName} из КИМ");

            if (!_memoryCache.TryGetValue($"kege_attachment_{examModuleId}_{kimNumber}_{file}", out byte[] data))
            {
                var message = $"Вложение не найдено: {fileName}";
                _logger.LogError(message);
                throw new InvalidOperationException(message);
            }

            //Если вложения ещё нет в рабочей папке
            var workingDirectory = await GetWorkingDirectoryPath(examModuleId, kimNumber);
            var fullPath = Path.Combine(workingDirectory, $"KIM_{kimNumber}_{fileName}");

            // A file already on disk is kept as it is and is not re-hashed, so only the first
            // write is checked against the metadata hash.
            if (!File.Exists(fullPath))
            {
                // This first comparison, between the metadata hash and the in-memory MD5, is only
                // logged. The decision below uses the hash that _fileSaver returns for the written
                // file.
                var dataHashSum = data.GetMd5Hash();
                _logger.LogInformation(
                    $"Проверка до сохранения - {fileHash == dataHashSum}: хеш вложения в метаданных = {fileHash}, фактический хеш вложения = {dataHashSum}");
                var savedHashSum = _fileSaver.Save(fullPath, data);

                //Проверка хэшей скаченного файла и из метаданных КИМ
                if (savedHashSum != fileHash)
                {
                    // The mismatched file is removed so that a later call will write it again
                    // instead of skipping it.
                    File.Delete(fullPath);
                    var message =
                        $"Хэш файла не соответствует хэшу из КИМ: {fileName}, md5 файла {savedHashSum}, md5 из КИМ {fileHash}, место сохранения {fullPath}";
                    _logger.LogError(message);
                    throw new InvalidOperationException(message);
                }
            }

            var processInfo = new ProcessStartInfo
            {
                FileName = workingDirectory, //путь к файлу или папке
                UseShellExecute = true
            };

            try
            {
                // Shell execution on a folder opens it in the file manager. The Process object is
                // disposed right away, without waiting for it.
                using var process = System.Diagnostics.Process.Start(processInfo); // открыть папку в проводнике
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // Failing to open the folder is only a warning, and the attachment stays saved.
                _logger.LogWarning($"Не удалось открыть папку {workingDirectory}: {e.Message}");
            }
        }

        /// <summary>
        /// Builds the same path that DownloadAttachment writes into. Directory.CreateDirectory also
        /// creates missing parents and does nothing when the folder exists.
        /// </summary>
        public async Task CreateWorkingDirectory(int examModuleId, string kimNumber)
        {
            var workingDirectory = await GetWorkingDirectoryPath(examModuleId, kimNumber);

            Directory.CreateDirectory(workingDirectory);
        }


        /// <summary>
        /// Always marks the attempt finished, whatever isAgreed is. AgreementDate is set, in local
        /// time, only on agreement. Without it the protocol shows the fallback text.
        /// </summary>
        public async Task<KegeKimInfo?> SetConfirmationDate(Guid kegeKimId, bool isAgreed)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var kegeKim = await ctx.KegeKims.FirstOrDefaultAsync(k => k.Id == kegeKimId);

                if (kegeKim is null)
                {
                    throw new InvalidOperationException($"КИМ не найден.");
                }

                kegeKim.IsFinished = true;

                if (isAgreed)
                {
                    kegeKim.AgreementDate = DateTime.Now;
                }

                await ctx.SaveChangesAsync();

                return _mapper.Map<KegeKimInfo>(kegeKim);
            });
        }

        /// <summary>
        /// Overwrites any earlier start time. A non-null StartExamDate is what keeps the record out
        /// of DeleteNotStartedAttemptsAsync.
        /// </summary>
        public async Task SetKimStartDate(Guid kegeKimId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var kegeKim = await ctx.KegeKims.FindAsync(kegeKimId)
                              ?? throw new InvalidOperationException($"КИМ не найден.");

                kegeKim.StartExamDate = DateTime.Now;

                await ctx.SaveChangesAsync();
            });
        }

        /// <summary>
        /// Stores the finish time in local time and overwrites any earlier value. It does not set
        /// IsFinished.
        /// </summary>
        public async Task SetKimFinishDate(Guid kegeKimId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var kegeKim = await ctx.KegeKims.FindAsync(kegeKimId)
                              ?? throw new InvalidOperationException($"КИМ не найден.");

                kegeKim.FinishExamDate = DateTime.Now;

                await ctx.SaveChangesAsync();
            });
        }

        /// <summary>
        /// Picks the most recently created unfinished attempt of the module, or throws if there is
        /// none.
        /// </summary>
        public async Task<KegeKimInfo?> GetLatestKim(int examModuleId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var latestKim = await ctx.KegeKims
                    .Where(k => k.ExamModuleId == examModuleId && !k.IsFinished)
                    .OrderByDescending(k => k.CreateDateTime)
                    .FirstOrDefaultAsync()
                    ?? throw new InvalidOperationException("Нет КЕГЭ для данного модуля");

                var kegeKimInfo = _mapper.Map<KegeKimInfo>(latestKim);

                return kegeKimInfo;
            });
        }

        /// <summary>
        /// The tasks arrive already sorted by Number, with answers sorted by Row then Column, from
        /// GetKegeKimAsync. That keeps the order fed into the hash stable between calls.
        /// </summary>
        public async Task<HashResponse> GetAnswersHash(Guid kegeKimId)
        {
            var kegeKim = await GetKegeKimAsync(kegeKimId) ?? throw new InvalidOperationException($"КИМ не найден.");

            return new HashResponse
            {
                HashValue = kegeKim.KegeTasks.ToList().GetAnswersHash(kegeKim.KimNumber)
            };
        }

        /// <summary>
        /// Builds the answer protocol from the merged structure and the exam module's date, renders
        /// it with the report builder, then passes it through _pdfBuilder. GetKimStructure is
        /// called again here and may itself persist tasks and re-cache media.
        /// </summary>
        public async Task<KegeFile> GetProtocolPdf(Guid kegeKimId)
        {
            var kim = await GetKegeKimAsync(kegeKimId);
            if (kim is null)
                throw new InvalidOperationException("КИМ не найден.");

            var kimStructure = await GetKimStructure(kegeKimId);
            var examModule = await _examModulesService.GetExamModuleAsync(kim.ExamModuleId);

            var protocolModel = new ProtocolAnswersModel
            {
                RegistrationNumber = kim.BrNumber,
                KimNumber = kim.KimNumber,
                ExamDate = examModule.ExamDate.ToString("dd.MM.yyyy"),
                AgreementDate = kim.AgreementDate?.ToString("dd.MM.yyyy HH:mm:ss") ??
                                "Участник не завершил экзамен или был удален",
                QuestionsCount = kimStructure.Questions.Count,
                AnswersCount = kimStructure.Questions.Count(q => q.AnswerValue.Any()),
                CheckSum = kim.KegeTasks.ToList().GetAnswersHash(kim.KimNumber),
                Questions = kimStructure.Questions.Select(q => new ProtocolQuestion
                {
                    Number = q.Number,
                    AnswerType = q.AnswerProperty.AnswerType,
                    AnswersCount = q.AnswerValue.Count,
                    Answer = GetAnswerString(q),
                }).ToList(),
            };

            var protocolData = await _reportBuilder.BuildAsync(protocolModel, _protocolAnswersSource);

            var builder = _pdfBuilder.Load(protocolData);

            return new KegeFile
            {
                Name = "Protocol.pdf",
                Data = builder.ToByteArray(),
            };
        }

        /// <summary>
        /// Removes the first record matching the module and blank number. A later FindKimAsync for
        /// that blank then creates a fresh record.
        /// </summary>
        public async Task ResetExam(int examModuleId, string regNumber)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var kim = await ctx.KegeKims
                    .FirstOrDefaultAsync(k => k.ExamModuleId == examModuleId && k.BrNumber == regNumber);

                if (kim is not null)
                {
                    ctx.KegeKims.Remove(kim);
                    await ctx.SaveChangesAsync();
                    _logger.LogWarning($"Данные экзамена для БР {regNumber} были полностью сброшены.");
                }
            });
        }

        /// <summary>
        /// Removes every record of the module, finished or not.
        /// </summary>
        public async Task ClearKegeExamData(int examModuleId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var kimsToDelete = await ctx.KegeKims
                    .Where(k => k.ExamModuleId == examModuleId)
                    .ToListAsync();

                if (kimsToDelete.Count > 0)
                {
                    ctx.KegeKims.RemoveRange(kimsToDelete);
                    await ctx.SaveChangesAsync();
                    _logger.LogWarning(
                        $"Все данные экзамена для модуля {examModuleId} были удалены (кол-во записей: {kimsToDelete.Count}).");
                }
            });
        }

        /// <summary>
        /// Creates a record with the blank, KIM and variant, leaving AgreementDate null. It saves
        /// in its own ExecuteAsync call and returns the saved entity.
        /// </summary>
        private async Task<KegeKim> CreateKegeKimAsync(int examModuleId, string brNumber, string kimNumber,
            int variant)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var kegeKim = new KegeKim
                {
                    ExamModuleId = examModuleId,
                    BrNumber = brNumber,
                    KimNumber = kimNumber,
                    VariantNumber = variant,
                    AgreementDate = null
                };

                await ctx.KegeKims.AddAsync(kegeKim);
                await ctx.SaveChangesAsync();

                return kegeKim;
            });
        }

        /// <summary>
        /// Loads a record by module and KIM number without change tracking, so edits to the
        /// returned entity are never saved. KegeTasks is included twice because each ThenInclude
        /// branch loads a different child collection. Tasks and answers are then sorted in memory,
        /// since the included collections come in no defined order.
        /// </summary>
        private async Task<KegeKim?> GetKegeKimAsync(int examModuleId, string kimNumber)
        {
            var kegeKimFromDb = await _repository.ExecuteAsync(async ctx =>
            {
                return await ctx.KegeKims
                    .AsNoTracking()
                    .Include(k => k.KegeTasks)
                    .ThenInclude(t => t.AnswerStructure)
                    .Include(k => k.KegeTasks)
                    .ThenInclude(t => t.KegeAnswers)
                    .FirstOrDefaultAsync(k => k.ExamModuleId == examModuleId && k.KimNumber == kimNumber);
            });

            if (kegeKimFromDb != null)
            {
                kegeKimFromDb.KegeTasks = kegeKimFromDb.KegeTasks
                    .OrderBy(t => t.Number)
                    .Select(task =>
                    {
                        task.KegeAnswers = task.KegeAnswers
                            .OrderBy(a => a.Row)
                            .ThenBy(a => a.Column)
                            .ToList();

                        return task;
                    })
                    .ToList();
            }

            return kegeKimFromDb;
        }

        /// <summary>
        /// Loads a record by id and orders its tasks and answers the same way as the overload
        /// above.
        /// </summary>
        private async Task<KegeKim?> GetKegeKimAsync(Guid kegeKimId)
        {
            var kegeKimFromDb = await _repository.ExecuteAsync(async ctx =>
            {
                return await ctx.KegeKims
                    .AsNoTracking()
                    .Include(k => k.KegeTasks)
                    .ThenInclude(t => t.AnswerStructure)
                    .Include(k => k.KegeTasks)
                    .ThenInclude(t => t.KegeAnswers)
                    .FirstOrDefaultAsync(k => k.Id == kegeKimId);
            });

            if (kegeKimFromDb != null)
            {
                kegeKimFromDb.KegeTasks = kegeKimFromDb.KegeTasks
                    .OrderBy(t => t.Number)
                    .Select(task =>
                    {
                        task.KegeAnswers = task.KegeAnswers
                            .OrderBy(a => a.Row)
                            .ThenBy(a => a.Column)
                            .ToList();

                        return task;
                    })
                    .ToList();
            }

            return kegeKimFromDb;
        }

        /// <summary>
        /// Builds one task per question, copying the answer shape into a new KegeAnswerStructure.
        /// It saves them in a separate context and returns the same instances, which then carry
        /// their database keys for MergeTasks.
        /// </summary>
        private async Task<List<KegeTask>> SaveKimTasksToDb(Guid kegeKimId, List<KegeTaskStructure> tasks)
        {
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
                    TableAnswHeight = t.AnswerProperty.TableAnswHeight
                },
            }).ToList();
            return await _repository.ExecuteAsync(async ctx =>
            {
                ctx.KegeTasks.AddRange(kegeTasks);
                await ctx.SaveChangesAsync();
                return kegeTasks;
            });
        }

        /// <summary>
        /// Matches stored tasks to structure questions by Number and copies each task's id and
        /// mapped answers into the question. It changes the given question list and returns it.
        /// ToDictionary throws if two stored tasks share a Number. Questions without a stored task
        /// keep the values they already had.
        /// </summary>
        private List<KegeTaskStructure> MergeTasks(List<KegeTask> kegeTasks,
            List<KegeTaskStructure> kegeTaskStructures)
        {
            var tasksMap = kegeTasks.ToDictionary(t => t.Number);

            foreach (var kegeTaskStructure in kegeTaskStructures)
            {
                if (tasksMap.TryGetValue(kegeTaskStructure.Number, out var kegeTask))
                {
                    kegeTaskStructure.Id = kegeTask.Id;
                    kegeTaskStructure.AnswerValue =
                        _mapper.Map<List<KegeAnswerValue>>(kegeTask.KegeAnswers.ToList());
                }
            }

            return kegeTaskStructures;
        }

        //Вложения хранятся в папке с датой экзамена и номером КИМ, например: рабочая папка - fullpackage/2025.06.30/KEGE_KIM_117
        private async Task<string> GetWorkingDirectoryPath(int examModuleId, string kimNumber)
        {
            // Throws if the exam module or the working directory cannot be found. The date segment
            // uses the literal-dot format yyyy.MM.dd.
            var em = await _examModulesService.GetExamModuleAsync(examModuleId);

            if (em is null)
            {
                throw new InvalidOperationException("Модуль не найден");
            }

            var workingDirectory = await _workingDirectoryService.GetWorkingDirectoryAsync();

            if (workingDirectory is null)
            {
                throw new InvalidOperationException("Рабочая папка модуля не найдена");
            }

            return Path.Combine(workingDirectory.Path, em.ExamDate.ToString("yyyy.MM.dd"), $"KEGE_KIM_{kimNumber}");
        }

        /// <summary>
        /// Every entry gets options from the module's cache scope, which lets UnloadInternetPackage
        /// clear them all at once. Attachments are keyed by their Name, which DownloadAttachment
        /// must pass back as its file argument. Each call overwrites the previous entries.
        /// </summary>
        private void LoadMediaToMemory(int examModuleId, KimStructure structure)
        {
            var opts = _cacheScopeManager.CreateOptions($"examModuleId:{examModuleId}");
            _memoryCache.Set($"kege_{examModuleId}_{structure.KimNumber}", structure.PDF, opts);

            foreach (var attachment in structure.Attachments)
            {
                _memoryCache.Set($"kege_attachment_{examModuleId}_{structure.KimNumber}_{attachment.Name}",
                    attachment.Data, opts);
            }
        }

        /// <summary>
        /// Returns null when there are no answers. Textual answers use only the first value. Any
        /// other type is rendered as HTML table rows from zero-based Row and Column.
        /// </summary>
        private string? GetAnswerString(KegeTaskStructure task)
        {
            var values = task.AnswerValue;
            var type = task.AnswerProperty.AnswerType;

            if (values.Count == 0)
                return null;

            if (type == AnswerType.Textual)
            {
                var val = values.FirstOrDefault()?.Value;
                return SplitAnswerValue(val);
            }

            // Таблица
            var width = task.AnswerProperty.TableAnswWidth;
            var height = task.AnswerProperty.TableAnswHeight;

            var sb = new StringBuilder();

            // Builds height rows of width cells. Cells without a stored value get a non-breaking
            // space. Example: width 2, height 1 and a single value "5" at (0,0) give one row with
            // "5" and one blank cell.
            for (var row = 0; row < height; row++)
            {
                sb.Append("<tr>");
                for (var col = 0; col < width; col++)
                {
                    var val = values.FirstOrDefault(a => a.Row == row && a.Column == col)?.Value ?? "\u00A0";
                    sb.Append($"<td>{SplitAnswerValue(val)}</td>");
                }

                sb.Append("</tr>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Splits the value into pieces of at most chunkSize characters using ceiling division.
        /// Each piece is HTML-encoded separately, so the joining br tags stay markup and an encoded
        /// entity is never cut. Example: 45 characters gives (45+19)/20 = 3 pieces of 20, 20 and 5.
        /// An empty string gives no pieces and returns an empty string.
        /// </summary>
        private string SplitAnswerValue(string? val, int chunkSize = 20)
        {
            var chunks = Enumerable.Range(0, (val.Length + chunkSize - 1) / chunkSize)
                .Select(i => System.Net.WebUtility.HtmlEncode(val.Substring(i * chunkSize, Math.Min(chunkSize, val.Length - i * chunkSize))));

            return string.Join("<br>", chunks);
        }
    }
}
