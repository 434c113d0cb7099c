/*
 * Reads and writes auditorium records for exam modules through the scoped repository, mapping
 * between EF entities and the contract Auditorium model with AutoMapper. A module of type
 * AuditoryCommon has no auditorium of its own here, and the "single" methods work with one
 * auditorium per module. Reserve status is stored on the exam module and copied onto the model
 * when reading and back onto the module when updating.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Enums;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using ExamManagementAuditoriumEntity = ExamManagement.Domain.Shared.Entities.Auditorium;
using ExamManagementExamModuleEntity = ExamManagement.Domain.Shared.Entities.ExamModule;

namespace ExamManagement.Application.Services;

internal class AuditoriumService : IAuditoriumService
{
    private readonly IRepository<ExamManagementDbContext> _repository;
    private readonly IMapper _mapper;
    private object _locker = new();

    public AuditoriumService(
        IRepository<ExamManagementDbContext> repository,
        IMapper mapper
    )
    {
        _repository = repository;
        _mapper = mapper;
    }

    /// <summary>
    /// Returns the module's auditorium, or null when the module is AuditoryCommon or none exists
    /// and createIfNotExists is false. With createIfNotExists true and no row, it inserts an
    /// auditorium with only ExamModuleId set, so the code keeps its default. A missing module
    /// throws InvalidOperationException.
    /// </summary>
    public async Task<Auditorium?> GetSingleAuditoriumAsync(int examModuleId,
        bool createIfNotExists = false)
    {
        var result = await _repository.ExecuteAsync(async ctx =>
        {
            // Общую аудиторию не обрабатываем
            var examModule = await ctx.ExamModules.FirstOrDefaultAsync(em => em.Id == examModuleId);
            if (examModule is null)
            {
                throw new InvalidOperationException($"ExamModule not found by id {examModuleId}");
            }

            if (examModule.ModuleType == ModuleType.AuditoryCommon)
            {
                return null;
            }

            try
            {
                var auditoriumEntity = await ctx.Auditoriums
                    .Where(a => a.ExamModuleId == examModuleId)
                    .Where(a => a.ExamModule.ModuleType != ModuleType.AuditoryCommon)
                    .FirstOrDefaultAsync();

                if (auditoriumEntity is null && createIfNotExists == false)
                {
                    return null;
                }

                if (auditoriumEntity is null && createIfNotExists)
                {
                    auditoriumEntity = new ExamManagementAuditoriumEntity()
                    {
                        ExamModuleId = examModuleId,
                    };
                    await ctx.Auditoriums.AddAsync(auditoriumEntity);
                    await ctx.SaveChangesAsync();
                }

                var result = _mapper.Map<Auditorium>(auditoriumEntity);

                // IsReserve is taken from the exam module rather than from the auditorium entity.
                result.IsReserve = examModule.IsReserve;

                return result;
            }
            catch (Exception)
            {
                throw;
            }
        });

        return result;
    }

    public async Task<Auditorium?> GetAuditoriumAsync(int id)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var entity = await ctx.Auditoriums.FirstOrDefaultAsync(a => a.Id == id);
            return _mapper.Map<Auditorium>(entity);
        });
    }

    /// <summary>
    /// A code counts as a duplicate only within the same exam module; the same code under another
    /// module returns false.
    /// </summary>
    public async Task<bool> HasDuplicateAsync(int examModuleId, int auditoriumCode)
    {
        return await _repository.ExecuteAsync(ctx =>
            ctx.Auditoriums.AnyAsync(a => a.ExamModuleId == examModuleId && a.Code == auditoriumCode));
    }

    public async Task<Auditorium> AddAuditoriumAsync(Auditorium auditorium)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var entity = _mapper.Map<ExamManagementAuditoriumEntity>(auditorium);
            await ctx.Auditoriums.AddAsync(entity);
            await ctx.SaveChangesAsync();
            // The entity is mapped back after SaveChangesAsync, so a key generated by the store is
            // present in the returned model.
            return _mapper.Map<Auditorium>(entity);
        });
    }

    // Update first (and only) Auditorium
    public async Task UpdateSingleAuditoriumAsync(Auditorium auditorium)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // FirstAsync throws if no module has this id, so the update needs an existing module.
            var examMod = await ctx.ExamModules.Include(em => em.Auditoriums)
                .FirstAsync(em => em.Id == auditorium.ExamModuleId);

            examMod.IsReserve = auditorium.IsReserve;

            // Only the first auditorium of the module is updated; one is created when the module
            // has none. The module's IsReserve change and the code are saved together in one
            // SaveChangesAsync.
            var auditoriumEntity = examMod.Auditoriums.FirstOrDefault();
            if (auditoriumEntity is null)
            {
                auditoriumEntity = new ExamManagementAuditoriumEntity()
                {
                    ExamModuleId = auditorium.ExamModuleId, Code = auditorium.Code,
                };
                await ctx.Auditoriums.AddAsync(auditoriumEntity);
            }

            auditoriumEntity.Code = auditorium.Code;

            await ctx.SaveChangesAsync();
        });
    }

    public async Task DeleteAuditoriumAsync(int id)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // Deletes by key using a stub entity, with no read first. If no row has this id,
            // SaveChangesAsync affects no rows and EF Core throws DbUpdateConcurrencyException.
            var entity = new ExamManagementAuditoriumEntity()
            {
                Id = id,
            };

            ctx.Entry(entity).State = EntityState.Deleted;
            await ctx.SaveChangesAsync();
        });
    }
}
