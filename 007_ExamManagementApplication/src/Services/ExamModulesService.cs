/*
 * Manages exam modules, each tied to an exam that belongs to an internet package, and runs all
 * database work inside callbacks passed to the repository's ExecuteAsync. Entities are mapped with
 * AutoMapper to contract models or grid items before they are returned. The single-field setters
 * load a module by id, change it, save, and then call GetExamModuleAsync in a second ExecuteAsync
 * call, so the caller receives a freshly read model. A package's module set is proposed by the
 * module builder from the subject code, checked against existing rows, and written back by
 * SaveAsync, which creates the exam when needed. The delete methods range from one package's
 * modules to the whole table, including cleanup of exams and packages left empty.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Domain.Shared.Services;
using ExamManagement.Ef;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using ExamModule = ExamManagement.Domain.Shared.Entities.ExamModule;
using ExamState = ExamManagement.Application.Contracts.Enums.ExamState;
using ModuleType = ExamManagement.Domain.Shared.Enums.ModuleType;
namespace ExamManagement.Application.Services;

internal class ExamModulesService : IExamModulesService
{
    private readonly IChecklistService _checklistService;
    private readonly IInternetPackageService _internetPackageService;
    private readonly ILogger<ExamModulesService> _logger;
    private readonly IMapper _mapper;
    private readonly IExamModuleBuilder _moduleBuilder;
    private readonly IRepository<ExamManagementDbContext> _repository;

    public ExamModulesService(IRepository<ExamManagementDbContext> repository, IInternetPackageService internetPackageService, IChecklistService checklistService, IExamModuleBuilder moduleBuilder, IMapper mapper, ILogger<ExamModulesService> logger)
    {
        _repository = repository;
        _internetPackageService = internetPackageService;
        _checklistService = checklistService;
        _moduleBuilder = moduleBuilder;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// When includeExpired is false, only exams dated today or later are kept. The comparison is
    /// against midnight of today, so an exam scheduled earlier today is still listed. Results are
    /// sorted by exam date, then subject code, and include the package and auditoriums that the
    /// grid mapping reads.
    /// </summary>
    public async Task<List<ExamModuleGridItem>> GetExamModulesAsync(bool includeExpired)
    {
        return await this._repository.ExecuteAsync(async ctx =>
        {
            var data = await ctx.ExamModules.Include(x => x.Exam.InternetPackage).Include(em => em.Auditoriums).Where(em => includeExpired || em.Exam.ExamDate >= DateTime.Now.Date).OrderBy(em => em.Exam.ExamDate).ThenBy(em => em.Exam.SubjectCode).ToListAsync();
            return this._mapper.Map<List<ExamModuleGridItem>>(data);
        });
    }

    /// <summary>
    /// Меняет тип модуля в пакете
    /// С Группового на Индивидуальный и наоборот
    /// удаляет модуль и создает новый
    /// </summary>
    /// <param name="examModuleId"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task<ExamModuleGridItem> ChangeModuleTypeAsync(int examModuleId)
    {
        // FirstAsync throws if the id does not exist. Only Individual and Group can swap; every
        // other type throws before anything is changed. The swap removes the row and inserts a new
        // one in the NotStarted state, so the module gets a new Id and no other field of the old
        // row (IsOvz, IsReserve, key dates) is carried over.
        var newEm = await this._repository.ExecuteAsync(async ctx =>
        {
            var model = await ctx.ExamModules.Include(em => em.Exam).FirstAsync(em => em.Id == examModuleId);
            var moduleType = model.ModuleType switch
            {
                ModuleType.Individual => ModuleType.Group,
                ModuleType.Group => ModuleType.Individual,
                _ => throw new InvalidOperationException("Нельзя изменить тип модуля")
            };

            var newModule = new ExamModule
            {
                ExamId = model.ExamId,
                ModuleType = moduleType,
                ExamState = ExamManagement.Domain.Shared.Enums.ExamState.NotStarted
            };
            ctx.ExamModules.Remove(model);
            await ctx.ExamModules.AddAsync(newModule);
            await ctx.SaveChangesAsync();
            return newModule;
        });
        // The checklist is created only after the first callback has saved, because the new
        // module's Id exists only after SaveChangesAsync.
        await _checklistService.CreateCheckListAsync(newEm.Id);
        // The module is read again with its package and auditoriums so the returned grid item is
        // fully populated.
        var result =  await this._repository.ExecuteAsync(async ctx =>
        {
            var model = await ctx.ExamModules.Include(x => x.Exam.InternetPackage).Include(em => em.Auditoriums).FirstAsync(em => em.Id == newEm.Id);
            return this._mapper.Map<ExamModuleGridItem>(model);
        });
        return result;
    }

    public async Task<Contracts.Models.ExamModule> GetExamModuleAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var module = await ctx.ExamModules.Include(em => em.Exam.InternetPackage).FirstOrDefaultAsync(m => m.Id == examModuleId);
            var result = _mapper.Map<Contracts.Models.ExamModule>(module);
            // Auditoriums are looked up only when a module was found and its type is not Online.
            if(module != null && module.ModuleType != ModuleType.Online)
            {
                // Auditorium rows with codes 7777 and 10000 are skipped. The cast to int? makes
                // FirstOrDefaultAsync return null instead of 0 when no auditorium matches.
                result.AuditoriumCode = await ctx.Auditoriums
                    .Where(a => a.ExamModuleId == module.Id)
                    .Where(a => a.Code != 7777 && a.Code != 10000)
                    .Select(a => (int?)a.Code) // 👈 важно!
                    .FirstOrDefaultAsync();
            }
            
            return result;
        });
    }

    /// <summary>
    /// Выставить Признак ОВЗ у модуля
    /// </summary>
    /// <param name="examModuleId"></param>
    /// <param name="isOvz"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task<Contracts.Models.ExamModule> SetOvzAsync(int examModuleId, bool isOvz)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // Throws for an unknown id. The value is saved only when it differs from the stored
            // flag.
            var model = await ctx.ExamModules.Include(em => em.Exam.InternetPackage).FirstOrDefaultAsync(m => m.Id == examModuleId);
            if(model == null)
                throw new InvalidOperationException($"Exam module not found by id {examModuleId}.");
            if (isOvz != model.IsOvz)
            {
                model.IsOvz = isOvz;
                await ctx.SaveChangesAsync();
            }
        }
        );
        return await GetExamModuleAsync(examModuleId);
    }

    /// <summary>
    /// Получить список модулей для каждого экзамена
    /// </summary>
    /// <param name="internetPackageId"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task<ExamModuleCollection> GetByInternetPackageAsync(int internetPackageId)
    {
        // The package comes from the internet package service, and a null result is an error. The
        // candidate modules are built from its subject code, not from stored rows.
        var ipkg = await _internetPackageService.GetAsync(internetPackageId);
        if (ipkg == null)
            throw new InvalidOperationException("Не удалось найти интернет-пакет.");

        var modules = _moduleBuilder.BuildExamModules(ipkg.SubjectCode);

        var result = this._mapper.Map<Contracts.Models.ExamModuleCollection>(modules);
        result.InternetPackageId = ipkg.Id;

        var existingModules = await _repository.ExecuteAsync(async ctx =>
        {
            // ProjectTo converts the domain ModuleType to the contract enum inside the query, so
            // one type per existing module of this package is loaded.
            var models = ctx.ExamModules.Where(em => em.Exam.InternetPackageId == internetPackageId).Select(em => em.ModuleType);
            return await _mapper.ProjectTo<Contracts.Enums.ModuleType>(models).ToListAsync();
        });

        // A candidate is Selected when its type already exists for the package. Its IsAllowed flag
        // comes from IsAllowCreateModule.
        result.Items.ForEach(m =>
        {
            m.Selected = existingModules.Any(e => e ==  m.ModuleType);
            m.IsAllowed = IsAllowCreateModule(m.ModuleType, existingModules);
        });
        return result;
    }

    /// <summary>
    /// Сохраняет состав модулей для интернет-пакета
    /// </summary>
    /// <param name="modules">Состав модулей</param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task SaveAsync(ExamModuleCollection modules)
    {
        var ipkg = await _internetPackageService.GetAsync(modules.InternetPackageId);
        if (ipkg == null)
            throw new InvalidOperationException("Не удалось найти интернет-пакет.");
        await _repository.ExecuteAsync(async ctx =>
        {
            // The exam is loaded with its modules before the transaction begins. The loop below
            // compares against this snapshot.
            var exam = await ctx
                .Exams
                .Include(e => e.ExamModules)
                .FirstOrDefaultAsync(e => e.InternetPackageId == ipkg.Id);
            var tran = await ctx.Database.BeginTransactionAsync();
            try
            {
                // A missing exam is created from the package's subject code and date, and saved at
                // once so that exam.Id is available for new module rows.
                if (exam == null)
                {
                    exam = new Exam
                    {
                        InternetPackageId = ipkg.Id,
                        SubjectCode = ipkg.SubjectCode,
                        ExamDate = ipkg.ExamDate
                    };
                    await ctx.AddAsync(exam);
                    await ctx.SaveChangesAsync();
                }

                // Existing modules are mapped to contract models so their ModuleType can be
                // compared directly with the incoming items. Only the first match per type is
                // used.
                var eModules = _mapper.Map<List<Contracts.Models.ExamModule>>(exam.ExamModules);
                foreach (var examModuleItem in modules.Items)
                {
                    var module = eModules.FirstOrDefault(m => m.ModuleType == examModuleItem.ModuleType);
                    // For example, with existing Individual and Video, and items Group selected
                    // and Video unselected, Group is added and Video removed. Individual is left
                    // alone because no item mentions it.
                    if (examModuleItem.Selected)
                    {
                        if (module == null)
                        {
                            var om = new ExamModule
                            {
                                ExamId = exam.Id,
                                ModuleType = _mapper.Map<ModuleType>(examModuleItem.ModuleType),
                                ExamState = ExamManagement.Domain.Shared.Enums.ExamState.NotStarted
                            };
                            await ctx.ExamModules.AddAsync(om);
                        }
                    }
                    else
                    {
                        //удаляем
                        if (module != null)
                        {
                            // The tracked entity with the matched Id is removed, rather than the
                            // mapped copy.
                            ctx.ExamModules.RemoveRange(exam.ExamModules.Where(m => m.Id == module.Id));
                        }
                    }
                }

                // All additions and removals are saved together and then committed. There is no
                // catch block, so an exception skips the commit and the transaction is only
                // disposed.
                await ctx.SaveChangesAsync();
                await tran.CommitAsync();
            }
            finally
            {
                await (tran?.DisposeAsync() ?? ValueTask.CompletedTask);
            }
        });
    }

    /// <summary>
    /// Выставить/убрать признак Резервный у модуля
    /// </summary>
    /// <param name="examModuleId">Id модуля</param>
    /// <param name="isReserve"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task<Contracts.Models.ExamModule> SetIsReserve(int examModuleId, bool isReserve)
    {
        // Throws for an unknown id. Returns without saving when the flag already has the requested
        // value.
        await _repository.ExecuteAsync(async ctx =>
        {
            var model = await ctx.ExamModules.FirstOrDefaultAsync(m => m.Id == examModuleId);
            if (model == null)
                throw new InvalidOperationException($"Can't find ExamModule by Id = {examModuleId}.");
            if (isReserve == model.IsReserve)
                return;
            model.IsReserve = isReserve;
            await ctx.SaveChangesAsync();
        });
        
        return await GetExamModuleAsync(examModuleId);
    }

    public async Task<Contracts.Models.ExamModule> ChangeExamModuleStateAsync(int examModuleId, ExamState state)
    {
        await this._repository.ExecuteAsync(async ctx =>
        {
            var model = await ctx.ExamModules
                .Include(em => em.Exam)
                .FirstOrDefaultAsync(em => em.Id == examModuleId);
            
            if (model == null)
                throw new InvalidOperationException("Не удалось найти экзамен.");

            // The contract state is mapped to the domain enum before comparing. An unchanged state
            // returns early without logging or saving.
            var newState = _mapper.Map<ExamManagement.Domain.Shared.Enums.ExamState>(state);

            if (model.ExamState == newState)
                return; // ничего не меняем — выходим

            var examType = model.IsOvz ? "ОВЗ" : "Стандарт";

            // The log message reads model.Exam.ExamDate, which is why the query includes Exam.
            _logger.LogInformation(
                $"Смена статуса модуля на {newState}. Модуль: {model.ModuleType.GetDescription()}, версия {examType}, дата экзамена: {model.Exam.ExamDate:dd.MM.yyyy}"
            );

            model.ExamState = newState;
            await ctx.SaveChangesAsync();
        });
        return await GetExamModuleAsync(examModuleId);
    }

    public async Task<Contracts.Models.ExamModule> SetKeyActivatedDateAsync(int examModuleId)
    {
        // The key activation time is overwritten with the current local time on every call.
        await this._repository.ExecuteAsync(async ctx =>
        {
            var model = await ctx.ExamModules.FirstOrDefaultAsync(m => m.Id == examModuleId);
            if (model == null)
                throw new InvalidOperationException($"Can't find ExamModule by Id = {examModuleId}.");
            model.KeyAcitvateDate = DateTime.Now;
            await ctx.SaveChangesAsync();
        });
        return await GetExamModuleAsync(examModuleId);
    }

    public async Task<Contracts.Models.ExamModule> SetKeyScanningStartDateAsync(int examModuleId)
    {
        await this._repository.ExecuteAsync(async ctx =>
        {
            var model = await ctx.ExamModules.FirstOrDefaultAsync(m => m.Id == examModuleId);
            if (model == null)
                throw new InvalidOperationException($"Can't find ExamModule by Id = {examModuleId}.");
            // The scanning start time is set only once. Later calls keep the first timestamp and
            // just return the module.
            if(model.ScanningStartDate.HasValue)
                return;
            model.ScanningStartDate = DateTime.Now;
            await ctx.SaveChangesAsync();
        });
        return await GetExamModuleAsync(examModuleId);
    }

    /// <summary>
    /// Удалить все модули.
    /// </summary>
    /// <returns></returns>
    public async Task DeleteAllModulesAsync()
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // ExecuteDeleteAsync runs a set-based DELETE on all modules right away, outside the
            // change tracker, so it does not depend on the SaveChangesAsync that follows.
            await ctx.ExamModules.ExecuteDeleteAsync();
            await ctx.SaveChangesAsync();
        });
    }

    public async Task<List<string>> DeleteNotCheckModulesAsync(int examModuleId)
    {
        var result = await _repository.ExecuteAsync(async ctx =>
        {
            // A missing module yields an empty list rather than an error.
            var module = await ctx.ExamModules
                .Include(m => m.Exam)
                .FirstOrDefaultAsync(m => m.Id == examModuleId);

            if (module == null) 
                return new List<string>();

            int targetInternetPackageId = module.Exam.InternetPackageId;

            // Every module of the same internet package is selected, including the given one,
            // except WebCamera, Video and Register. For example, a package with Group, Video and
            // Register loses only Group and returns ["Group"].
            var modulesToDelete = await ctx.ExamModules
                .Where(m => m.Exam.InternetPackageId == targetInternetPackageId)
                .Where(m => m.ModuleType != ModuleType.WebCamera 
                                       && m.ModuleType != ModuleType.Video 
                                       && m.ModuleType != ModuleType.Register)
                .ToListAsync();

            if (!modulesToDelete.Any()) 
                return new List<string>();

            // The type names are captured before removal, and they are the method's return value.
            var deletedInfo = modulesToDelete.Select(m => m.ModuleType.ToString()).ToList();

            ctx.ExamModules.RemoveRange(modulesToDelete);
            await ctx.SaveChangesAsync();

            return deletedInfo;
        });
        return result;
    }

    /// <summary>
    /// Средствами БД удалить все модули и их зависимости
    /// которые еще не начинали выполнятся
    /// </summary>
    /// <returns></returns>
    public async Task DeleteNotStartedAsync()
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var tran = await ctx.Database.BeginTransactionAsync();
            try
            {
                // Every module whose state is neither Success nor Failed is removed.
                var em = await ctx
                    .ExamModules
                    .Where(m => m.ExamState != ExamManagement.Domain.Shared.Enums.ExamState.Success && m.ExamState != ExamManagement.Domain.Shared.Enums.ExamState.Failed)
                    .ToListAsync();
                if (em.Any())
                {
                    ctx.RemoveRange(em);
                    await ctx.SaveChangesAsync();
                }

                // These steps must run in this order, each saving before the next query. Exams are
                // checked for remaining modules in the database, and packages for remaining exams,
                // so each check relies on the previous deletions already being saved. Exams that
                // never had modules are removed as well.
                var e = await ctx.Exams.Where(e => !e.ExamModules.Any()).ToListAsync();
                if (e.Any())
                {
                    ctx.RemoveRange(e);
                    await ctx.SaveChangesAsync();
                }

                var p = await ctx.InternetPackages.Where(p => !p.Exams.Any()).ToListAsync();
                if (p.Any())
                {
                    ctx.RemoveRange(p);
                    await ctx.SaveChangesAsync();
                }

                await tran.CommitAsync();
            }
            catch (Exception e)
            {
                // Any failure rolls back all three deletion steps, logs the exception and rethrows
                // it to the caller.
                await tran.RollbackAsync();
                _logger.LogError(e.ToString());
                throw;
            }
            finally
            {
                await (tran?.DisposeAsync() ?? ValueTask.CompletedTask);
            }
        });
    }

    /// <summary>
    /// Individual and Group exclude each other: either one is allowed only when neither exists. Any
    /// other type is allowed only when that type is absent. For example, with existing [Group],
    /// both Individual and Group return false, while Video returns true.
    /// </summary>
    private bool IsAllowCreateModule(Contracts.Enums.ModuleType moduleType, IEnumerable<Contracts.Enums.ModuleType> existingModules)
    {
        switch (moduleType)
        {
            case Contracts.Enums.ModuleType.Individual or Contracts.Enums.ModuleType.Group:
                return existingModules.All(t => t != Contracts.Enums.ModuleType.Group && t != Contracts.Enums.ModuleType.Individual);
            default:
                return existingModules.All(t => t != moduleType);
        }
    }
}
