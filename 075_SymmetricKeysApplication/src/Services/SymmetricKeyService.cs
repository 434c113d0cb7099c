/*
 * Manages the symmetric exam-module key, which is a file read from disk and checked against the
 * current station, exam module, auditorium and computer. A key that passes is stored in the
 * database as a file row plus one key entity with its key exchanges and auditoriums. GetExamInfo
 * builds the expected context, and ValidateKey compares it with the key metadata parsed by the
 * domain key service. ValidateKey reports any mismatch as a ValidationException whose Value
 * carries a ready failure result, and callers return that result to their own caller. Activation
 * state lives only in the memory cache under "systemIdentity_{examModuleId}": ActivateKeyAsync
 * sets it, DeactivateKey clears it, IsKeyActivated reads it, and every SaveSymmetricKeyAsync call
 * clears it.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using FileStorage.Application.Contracts.Services;
using Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;
using Kim.Extension;
using Kim.ValidationMessage;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Repository.Ef;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using SymmetricKeys.Application.Contracts.Models;
using SymmetricKeys.Application.Contracts.Services;
using SymmetricKeys.Domain.Shared.Entities;
using SymmetricKeys.Domain.Shared.Models;
using SymmetricKeys.Domain.Shared.Services;
using SymmetricKeys.Ef;
using Crypto.Application.Contracts.Services;
using FileInfo = FileStorage.Application.Contracts.Models.FileInfo;
using File = System.IO.File;
using ISymmetricKeyService = SymmetricKeys.Application.Contracts.Services.ISymmetricKeyService;
using SymmetricKey = SymmetricKeys.Application.Contracts.Models.SymmetricKey;
using KeyExchange = Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities.KeyExchange;
using ValidationException = System.ComponentModel.DataAnnotations.ValidationException;

namespace SymmetricKeys.Application.Services
{
    /// <summary>
    /// Application-level key service that coordinates the repository, the file service, exam-module
    /// and station settings, and the domain key service for parsing and checking key files.
    /// </summary>
    internal class SymmetricKeyService : ISymmetricKeyService
    {
        private readonly IAuditoriumService _auditoriumService;
        private readonly IComputerInfoService _computerInfoService;
        private readonly ICryptoService _cryptoService;
        private readonly IExamModulesService _examModulesService;
        private readonly FileService<SymmetricKeysDbContext> _fileService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Holds per-module activation state; entries are never given an expiry here, so they last
        /// until DeactivateKey or process restart.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        private readonly IOptions<ApplicationOptions> _options;
        private readonly IPrintRegisterService _printRegisterService;
        private readonly IRepository<SymmetricKeysDbContext> _repository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Domain key service, separate from the interface this class implements; it loads key
        /// metadata, checks it against ExamInfo, and builds or deserializes key exchanges.
        /// </summary>
        private readonly Domain.Shared.Services.ISymmetricKeyService _symmetricKeyService;
        private readonly ITokenCertificateService _tokenCertificateService;

        public SymmetricKeyService(
            IPrintRegisterService printRegisterService,
            IOptions<ApplicationOptions> options,
            Domain.Shared.Services.ISymmetricKeyService symmetricKeyService,
            ISettingsService settingsService,
            IExamModulesService examModulesService,
            IRepository<SymmetricKeysDbContext> repository,
            FileService<SymmetricKeysDbContext> fileService,
            IAuditoriumService auditoriumService,
            IComputerInfoService computerInfoService,
            ITokenCertificateService tokenCertificateService,
            ICryptoService cryptoService,
            IMemoryCache memoryCache,
            IMapper mapper)
        {
            _printRegisterService = printRegisterService;
            _options = options;
            _symmetricKeyService = symmetricKeyService;
            _settingsService = settingsService;
            _examModulesService = examModulesService;
            _repository = repository;
            _fileService = fileService;
            _auditoriumService = auditoriumService;
            _computerInfoService = computerInfoService;
            _tokenCertificateService = tokenCertificateService;
            _cryptoService = cryptoService;
            _memoryCache = memoryCache;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns the first key stored for the module, projected to the contract model, or null
        /// when the module has no key.
        /// </summary>
        public async Task<SymmetricKey?> GetSymmetricKeyAsync(int examModuleId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var query = ctx.SymmetricKeys.Include(k => k.KeyExchanges)
                    .Where(k => k.ExamModuleId == examModuleId);

                return await _mapper.ProjectTo<SymmetricKey>(query)
                    .FirstOrDefaultAsync();
            });
        }

        /// <summary>
        /// Returns null when no key exists; otherwise maps the entity and asks the file service for
        /// the stored file name, reporting Success = true without re-validating the key.
        /// </summary>
        public async Task<SymmetricKeyLoadResult?> GetSymmetricKeyInfoAsync(int examModuleId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                // Start with base query:
                var query = ctx.SymmetricKeys
                    .Include(k => k.KeyExchanges)
                    .Include(k => k.Files)
                    .Where(k => k.ExamModuleId == examModuleId);

                // Run query:
                var key = await query.FirstOrDefaultAsync();
                // Returning before the file lookup means GetFileAsync is only called with the
                // FileId of an existing key.
                if (key == null) return null;

                var file = await _fileService.GetFileAsync(key.FileId);

                return new SymmetricKeyLoadResult
                {
                    Key = _mapper.Map<SymmetricKey>(key),
                    FileName = file.FileName,
                    Success = true
                };
            });
        }

        /// <summary>
        /// Lists the auditoriums saved with a key, restricted to one subject code, so a key holding
        /// several subjects yields only that subject's rows.
        /// </summary>
        public async Task<List<SymmetricKeyAuditorium>> GetKeyAuditoriumsAsync(int symmetricKeyId, int subjectCode)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                // Start with base query:
                var query = ctx.KeyAuditoriums
                    .Where(a => a.SymmetricKeyId == symmetricKeyId && a.SubjectCode == subjectCode);

                // Project result to output model:
                return await _mapper.ProjectTo<SymmetricKeyAuditorium>(query)
                    .ToListAsync();
            });
        }

        /// <summary>
        /// Same projection as the other overload, but it selects by exam module through the
        /// KeyAuditorium-to-SymmetricKey navigation instead of by key id.
        /// </summary>
        public async Task<List<SymmetricKeyAuditorium>> GetKeyAuditoriumsAsync(int examModuleId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                // Start with base query:
                var query = ctx.KeyAuditoriums.Where(a => a.SymmetricKey.ExamModuleId == examModuleId);

                // Project result to output model:
                return await _mapper.ProjectTo<SymmetricKeyAuditorium>(query).ToListAsync();
            });
        }

        /// <summary>
        /// Searches key exchanges rather than the saved auditorium list, so an auditorium counts as
        /// "in the key" when some exchange carries its code; it returns null when none matches.
        /// </summary>
        public async Task<SymmetricKeyAuditorium?> FindAuditoriumInKeyAsync(int examModuleId, int auditoriumCode)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                // Start with base query:
                var query = ctx.KeyExchanges.Where(ke =>
                    ke.SymmetricKey.ExamModuleId == examModuleId && ke.AuditoriumCode == auditoriumCode);

                // Project result to output model:
                return await _mapper.ProjectTo<SymmetricKeyAuditorium>(query)
                    .FirstOrDefaultAsync();
            });
        }

        /// <summary>
        /// Removes every stored key together with its file entity. Files and exchanges are loaded
        /// first so EF Core tracks them for removal.
        /// </summary>
        public async Task DeleteAllSymmetricKeysAsync()
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var keys = await ctx.SymmetricKeys
                    .Include(k => k.Files)
                    .Include(k => k.KeyExchanges)
                    .ToListAsync();
                // Both the key and file removals go through one SaveChanges inside this
                // transaction; if saving throws, the commit is skipped and disposing the
                // transaction rolls the work back.
                var tran = await ctx.Database.BeginTransactionAsync();
                await using (tran)
                {
                    foreach (var s in keys)
                    {
                        ctx.SymmetricKeys.Remove(s);
                        ctx.Files.Remove(s.Files);
                    }

                    await ctx.SaveChangesAsync();
                    await tran.CommitAsync();
                }
            });
        }

        /// <summary>
        /// Takes the serialized Data of the first exchange row for the key and lets the domain
        /// service deserialize it into the crypto exchange objects; null when the key has no
        /// exchanges.
        /// </summary>
        public async Task<KeyExchange[]?> GetKeyExchangesAsync(int symmetricKeyId)
        {
            var data = await _repository.ExecuteAsync(async ctx =>
            {
                var data = await ctx.KeyExchanges.Where(ke => ke.SymmetricKey.Id == symmetricKeyId)
                    .Select(ke => ke.Data)
                    .FirstOrDefaultAsync();
                return data;
            });
            if (data != null)
            {
                return await _symmetricKeyService.DeserializeKeyExchanges(data);
            }
            return null;
        }

        /// <summary>
        /// Loads a key file from disk and replaces any key already stored for the module. It
        /// returns a load result instead of throwing for expected failures.
        /// </summary>
        public async Task<SymmetricKeyLoadResult> SaveSymmetricKeyAsync(int examModuleId, string fileName)
        {
            ExamInfo examInfo;
            // The exam context is resolved before the transaction opens, so a missing station,
            // module or auditorium code is reported with the file name and no database work.
            try
            {
                examInfo = await GetExamInfo(examModuleId);
            }
            catch (Exception ex)
            {
                return new SymmetricKeyLoadResult
                {
                    FileName = Path.GetFileName(fileName),
                    Key = null,
                    Success = false,
                    Errors = new[] { ex.Message }
                };
            }

            // Everything below runs in one repository transaction: deleting old keys and inserting
            // the new file and key either all commit or are rolled back by the catch blocks.
            return await _repository.BeginTransaction(async (tran, ctx) =>
            {
                try
                {
                    // Get key info:
                    var key = await File.ReadAllBytesAsync(fileName);
                    // ValidateKey resolves the exam info again and throws ValidationException when
                    // the metadata does not match, which the second catch unpacks.
                    var examKey = await ValidateKey(examModuleId, key, Path.GetFileName(fileName));
                    var keys = await _symmetricKeyService.GetExamKeyAsync(examInfo, examKey);
                    // Only auditoriums whose IsPreparation flag is false are stored as
                    // KeyAuditoriums.
                    var prepAuditories = examKey.AuditoiesInfo
                        .Where(a => !a.IsPreparation).ToList();
                    var oldKeys = await ctx.SymmetricKeys.Where(k => k.ExamModuleId == examModuleId)
                        .ToListAsync();
                    // Old keys for this module are removed and saved first, so at most one key per
                    // module remains after commit.
                    if (oldKeys.Any())
                    {
                        ctx.SymmetricKeys.RemoveRange(oldKeys);
                        await ctx.SaveChangesAsync();
                    }

                    // Save to database:
                    var keyData = await File.ReadAllBytesAsync(fileName);
                    var md5Hash = keyData.GetMd5Hash();
                    // The file row is saved on its own first because the key entity needs the
                    // generated keyFile.Id as its FileId.
                    var keyFile = new FileStorage.Domain.Entities.Files
                    { Data = keyData, FileName = Path.GetFileName(fileName), CreateDate = DateTime.Now, Md5 = md5Hash };
                    await ctx.Files.AddAsync(keyFile);
                    await ctx.SaveChangesAsync();
                    var symmetricKeyEntity = new SymmetricKeys.Domain.Shared.Entities.SymmetricKey
                    {
                        ExamModuleId = examModuleId,
                        FileId = keyFile.Id,
                        KeyExchanges = keys.Select(k => new SymmetricKeys.Domain.Shared.Entities.KeyExchange
                                { AuditoriumCode = k.AuditoriumCode, ParticipantCount = k.ParticipantCount, Data = k.Data })
                            .ToList(),
                        KeyAuditoriums = _mapper.Map<List<KeyAuditorium>>(prepAuditories),
                        LoadDate = DateTime.Now
                    };
                    await ctx.SymmetricKeys.AddAsync(symmetricKeyEntity);
                    await ctx.SaveChangesAsync();

                    // Map to result model:
                    var result = _mapper.Map<SymmetricKey>(symmetricKeyEntity);
                    // The result is mapped from the saved entity before commit, so it carries the
                    // database-generated Id.
                    await tran.CommitAsync();
                    await ctx.SaveChangesAsync();

                    return new SymmetricKeyLoadResult
                    {
                        Key = result,
                        Success = true
                    };
                }
                catch (InvalidOperationException exc)
                {
                    await tran.RollbackAsync();
                    return new SymmetricKeyLoadResult
                    {
                        FileName = Path.GetFileName(fileName),
                        Key = null,
                        Success = false,
                        Errors = new[] { exc.Message }
                    };
                }
                catch (ValidationException exc)
                {
                    await tran.RollbackAsync();
                    // ValidateKey puts the complete failure result, with per-check messages, in
                    // Value; any other ValidationException is rethrown after rollback and is not
                    // caught by the general handler below.
                    if (exc.Value is SymmetricKeyLoadResult symmetricKeyLoadResult)
                    {
                        return symmetricKeyLoadResult;
                    }
                    throw;
                }
                catch (Exception)
                {
                    await tran.RollbackAsync();
                    var invalidKeyExceptionMsg = _symmetricKeyService.GetInvalidKeyExceptionMsg();
                    return new SymmetricKeyLoadResult
                    {
                        FileName = Path.GetFileName(fileName),
                        Key = null,
                        Success = false,
                        Errors = new[] { invalidKeyExceptionMsg }
                    };
                }
                finally
                {
                    // Runs on success and on every failure, so after any load attempt the module
                    // must be activated again before its cached session key is available.
                    DeactivateKey(examModuleId);
                }

            });
        }

        /// <summary>
        /// Re-checks the key already stored for a module against the current exam context, for
        /// example after the station or auditorium settings changed.
        /// </summary>
        public async Task<SymmetricKeyLoadResult> ValidateStoredKeyAsync(int examModuleId)
        {
            try
            {
                await GetExamInfo(examModuleId);
            }
            catch (Exception ex)
            {
                return new SymmetricKeyLoadResult
                {
                    Success = false,
                    Errors = new[] { ex.Message }
                };
            }

            return await _repository.ExecuteAsync(async ctx =>
            {
                var keyEntity = await ctx.SymmetricKeys.Include(k => k.KeyExchanges)
                    .FirstOrDefaultAsync(k => k.ExamModuleId == examModuleId);
                // A module with no stored key is reported as success with no Key, so absence of a
                // key is not treated as a validation failure.
                if (keyEntity == null)
                {
                    return new SymmetricKeyLoadResult
                    {
                        Success = true
                    };
                }

                var fileEntity = await ctx.Files.FirstOrDefaultAsync(f => f.Id == keyEntity.FileId);
                if (fileEntity == null)
                {
                    return new SymmetricKeyLoadResult
                    {
                        Success = false,
                        Errors = new[] { "Файл ключа отсутствует в базе данных." }
                    };
                }

                // Validation uses the stored file bytes, not the saved exchange rows, so the same
                // checks apply as when the key was first loaded.
                try
                {
                    // Verify stored key:
                    await ValidateKey(examModuleId, fileEntity.Data, fileEntity.FileName);
                    return new SymmetricKeyLoadResult
                    {
                        FileName = fileEntity.FileName,
                        Key = _mapper.Map<SymmetricKey>(keyEntity),
                        Success = true,
                    };
                }
                catch (ValidationException exc)
                {
                    if (exc.Value is SymmetricKeyLoadResult symmetricKeyLoadResult)
                    {
                        return symmetricKeyLoadResult;
                    }
                    throw;
                }
                catch (Exception ex)
                {
                    return new SymmetricKeyLoadResult
                    {
                        FileName = fileEntity.FileName,
                        Key = null,
                        Success = false,
                        Errors = new[] { "Ошибка валидации сохраненного ключа: " + ex.Message }
                    };
                }
            });
        }

        /// <summary>
        /// Deletes the module's key and exchanges in a transaction and then deletes the key file;
        /// it does nothing when the module has no key.
        /// </summary>
        public async Task DeleteSymmetricKeyAsync(int examModuleId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                // Find by exam module id:
                var key = await ctx.SymmetricKeys.Include(k => k.KeyExchanges)
                    .Where(k => k.ExamModuleId == examModuleId)
                    .FirstOrDefaultAsync();
                if (key == null)
                {
                    return;
                }

                // Delete entity:
                await using var tran = await ctx.Database.BeginTransactionAsync();

                // Exchanges:
                ctx.KeyExchanges.RemoveRange(key.KeyExchanges);

                // Entity:
                ctx.RemoveRange(key);

                // Save changes:
                await ctx.SaveChangesAsync();
                await tran.CommitAsync();

                // File (after the commit: the file service writes through its own connection):
                await _fileService.DeleteFileAsync(key.FileId);
            });
        }

        /// <summary>
        /// A module counts as activated when any cache entry exists under its key, whatever value
        /// it holds.
        /// </summary>
        public bool IsKeyActivated(int examModuleId)
        {
            return _memoryCache.TryGetValue($"systemIdentity_{examModuleId}", out _);
        }

        /// <summary>
        /// For appeal-statement modules no key is needed: the module id itself is cached as the
        /// activation marker. Other modules require a stored key, its exchanges, and a token
        /// certificate.
        /// </summary>
        public async Task ActivateKeyAsync(int examModuleId)
        {
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            if (examModule.ModuleType == ModuleType.AppealStatement)
            {
                _memoryCache.Set($"systemIdentity_{examModuleId}", examModuleId);
                return;
            }

            // Get exam key:
            var loadResult = await GetSymmetricKeyAsync(examModuleId);
            if (loadResult == null)
            {
                throw new InvalidOperationException("Ключ доступа к ЭМ не загружен.");
            }

            // Get token certificate:
            var token = await _tokenCertificateService.GetTokenCertificateAsync(examModuleId);

            // Get key exchanges:
            var exchanges = await GetKeyExchangesAsync(loadResult.Id);
            if (exchanges == null)
            {
                throw new InvalidOperationException("Ключ доступа к ЭМ не загружен.");
            }

            // The token's serial number must appear among the receivers of some exchange;
            // otherwise activation fails with validator message code 201.
            var ex = exchanges.Any(k => k.Receivers.Any(r => r.SerialNumber== token.SerialNumber));
            if (!ex)
            {
                throw new InvalidOperationException(KimValidatorMessage.GetByCode(201).ToString());
            }

            // The session key is imported from the first exchange, whichever exchange matched the
            // token above.
            var keyExchange = exchanges.First();
            var sessionKeyHandle = _cryptoService.ImportSessionKey(keyExchange);

            // Write session key handle to cache:
            _memoryCache.Set($"systemIdentity_{examModuleId}", sessionKeyHandle);
        }

        /// <summary>
        /// Removing an absent entry is harmless, so this can be called for modules that were never
        /// activated.
        /// </summary>
        public void DeactivateKey(int examModuleId)
        {
            _memoryCache.Remove($"systemIdentity_{examModuleId}");
        }

        /// <summary>
        /// Returns a three-state answer: null when no module remains after excluding stopped,
        /// moderation and re-exam modules, true when any remaining module has a stored key, false
        /// otherwise.
        /// </summary>
        public async Task<bool?> HasKeyAsync()
        {
            // Получить все экзамены, отображаемые в таблице "Управление экзаменами":
            var modules = (await _examModulesService.GetExamModulesAsync(true))
                .Where(m => m.ModuleType != ModuleType.ModuleStopped && m.ModuleType != ModuleType.Moderation && m.ModuleType != ModuleType.ReExam)
                .ToList();
            if (!modules.Any())
            {
                return null; // all exams are over
            }

            // Ids are collected in memory so the Contains check translates to a single database
            // query.
            var mainModulesIds = modules.Select(m => m.Id).ToList();
            var contains = await _repository.ExecuteAsync(async ctx =>
            {
                var any = await ctx.SymmetricKeys
                    .AnyAsync(k => mainModulesIds.Contains(k.ExamModuleId));
                return any;
            });
            return contains;
        }

        /// <summary>
        /// Parses the stored key file against the current exam context and reports whether any
        /// exchange lists at least one package number; a missing file gives an empty set and so
        /// false.
        /// </summary>
        public async Task<bool> HasFreeNumbers(int examModuleId)
        {
            var key = await GetSymmetricKeyAsync(examModuleId);
            var examInfo = await GetExamInfo(examModuleId);

            var exchanges = await _repository.ExecuteAsync(async ctx =>
            {
                var file = await ctx.Files.FirstOrDefaultAsync(x => x.Id == key.FileId);
                if (file != null)
                {
                    return await _symmetricKeyService.GetKeyExchanges(examInfo, file.Data);
                }
                return Array.Empty<KeyExchange>();
            });

            return exchanges.Where(x => x.PackageNumbers != null)
                .SelectMany(x => x.PackageNumbers)
                .Any();
        }

        /// <summary>
        /// Collects the KimNumber of every package number across all exchanges; a missing exchange
        /// set or null PackageNumbers contributes nothing, so the result is never null.
        /// </summary>
        public async Task<List<string>> GetKimNumbersAsync(int symmetricKeyId)
        {
            var keys = await GetKeyExchangesAsync(symmetricKeyId);
            return keys?.SelectMany(ke => ke.PackageNumbers?.Select(pn => pn.KimNumber) ?? new List<string>())
                .ToList() ?? new List<string>();
        }

        #region Util

        /// <summary>
        /// Parses key bytes into metadata and checks them against freshly built exam info. Any
        /// non-empty check result becomes a ValidationException whose Value is a failed
        /// SymmetricKeyLoadResult holding the file name and every check message.
        /// </summary>
        private async Task<KeyExchangeMetadata> ValidateKey(int examModuleId, byte[] key, string fileName)
        {
            var examInfo = await GetExamInfo(examModuleId);

            var keys = await _symmetricKeyService.LoadAsync(key);

            var checkResult = _symmetricKeyService.CheckKeyMetadata(examInfo, keys);
            if (checkResult != null && checkResult.Any())
            {
                throw new ValidationException("", null, new SymmetricKeyLoadResult
                {
                    FileName = Path.GetFileName(fileName),
                    Key = null,
                    Success = false,
                    Errors = checkResult.Select(i => i.Message).ToArray()
                });
            }

            return keys;
        }

        /// <summary>
        /// Builds the context a key is checked against. All four lookups run before the guards, so
        /// a missing station or module is only reported after every service has been called.
        /// </summary>
        private async Task<ExamInfo> GetExamInfo(int examModuleId)
        {
            var station = await _settingsService.GetStationAsync();
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var computerHash = await _computerInfoService.GetComputerUniqueHashAsync();
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId, false);

            ThrowIfStationIsNull(station);
            ThrowIfExamModuleIsNull(examModule);
            ThrowIfAuditoriumRequired(examModule, auditorium);

            // Appeal-statement, offline application-loading and moderation modules skip both the
            // auditorium-code and the computer-hash checks; only offline application-loading turns
            // on the subject-code check.
            var loadApplicationsOffline = examModule.ModuleType == ModuleType.LoadApplicationsOffline;
            var appealStatement = examModule.ModuleType == ModuleType.AppealStatement;
            var moderation = examModule.ModuleType == ModuleType.Moderation;
            
            return new ExamInfo
            {
                RegionCode = station!.RegionCode,
                StationCode = station.StationCode,
                SubjectCode = examModule!.SubjectCode,
                ExamDate = examModule.ExamDate,
                AuditoriumCode = auditorium?.Code ?? 0,
                ComputerUniqueHash = computerHash,
                IsReserve = examModule.IsReserve,
                NeedToCheckAuditoriumCode = !appealStatement && !loadApplicationsOffline && !moderation,
                NeedToCheckUniqueComputerHash = !appealStatement && !loadApplicationsOffline && !moderation,
                NeedToCheckSubjectCode = loadApplicationsOffline
            };
        }

        private static void ThrowIfStationIsNull(ExamManagement.Application.Contracts.Models.Station? station)
        {
            if (station == null)
            {
                throw new InvalidOperationException("Не заданы реквизиты станции.");
            }
        }

        private static void ThrowIfExamModuleIsNull(ExamManagement.Application.Contracts.Models.ExamModule? examModule)
        {
            if (examModule == null)
            {
                throw new InvalidOperationException("Отсутствует информация об экзамене.");
            }
        }

        /// <summary>
        /// Appeal-statement and reserve modules may have no auditorium. For other modules, a null
        /// auditorium or a Code of zero or below throws; a Code of 0 fails and a Code of 15 passes.
        /// </summary>
        private static void ThrowIfAuditoriumRequired(ExamManagement.Application.Contracts.Models.ExamModule? examModule,
            ExamManagement.Application.Contracts.Models.Auditorium? auditorium)
        {
            if (examModule!.ModuleType != ModuleType.AppealStatement && !examModule.IsReserve)
            {
                if (auditorium?.Code is not > 0)
                {
                    throw new InvalidOperationException("Не задан код аудитории.");
                }
            }
        }

        #endregion
    }
}
