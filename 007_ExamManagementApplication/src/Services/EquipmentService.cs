/*
 * Stores and reads equipment records keyed by equipment type, converting between the contract
 * Equipment model and the domain entity with AutoMapper. Each method does its database work inside
 * the repository's ExecuteAsync callback. Lookups first map the contract EquipmentType to the
 * domain enum, so the query compares domain values. Saving replaces a record of the same type
 * inside a transaction, and deleting removes one matching record if there is one.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Ef;
using Repository.Ef;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Equipment = ExamManagement.Application.Contracts.Models.Equipment;

namespace ExamManagement.Application.Services;

internal class EquipmentService : IEquipmentService
{
    private readonly IRepository<ExamManagementDbContext> _repository;
    private readonly IMapper _mapper;

    public EquipmentService(IRepository<ExamManagementDbContext> repository, IMapper mapper)
    {
        _repository = repository;
        _mapper = mapper;
    }

    public async Task<Equipment> SaveEquipmentAsync(Equipment equipment)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var entity = _mapper.Map<Domain.Shared.Entities.Equipment>(equipment);

            // The timestamp is set after mapping, so any ChangeDate supplied by the caller is
            // overwritten with local time.
            entity.ChangeDate = DateTime.Now;

            // The old row's removal and the new row's insertion go through one SaveChangesAsync
            // inside this transaction; if that call throws, the commit is skipped and the
            // transaction is disposed uncommitted.
            await using var tran = await ctx.Database.BeginTransactionAsync();
            {
                // Only the first record of the same type is removed, so any duplicates that
                // already exist remain alongside the new one.
                var existsEntity = await ctx.Equipments.FirstOrDefaultAsync(e => e.EquipmentType == entity.EquipmentType);
                if (existsEntity != null)
                {
                    ctx.Remove(existsEntity);
                }

                await ctx.AddAsync(entity);
                await ctx.SaveChangesAsync();

                await tran.CommitAsync();

                return _mapper.Map<Equipment>(entity);
            }
        });
    }

    public async Task<Equipment?> GetEquipmentAsync(EquipmentType equipmentType)
    {
        var eType = _mapper.Map<global::ExamManagement.Domain.Shared.Enums.EquipmentType>(equipmentType);
        
        return await _repository.ExecuteAsync(async ctx =>
        {
            var x = await ctx.Equipments.Where(e => e.EquipmentType == eType).FirstOrDefaultAsync();
            return _mapper.Map<Equipment?>(x);
        });
    }

    public async Task<Equipment[]?> GetEquipmentAsync(IEnumerable<EquipmentType> equipmentType)
    {
        var eType = _mapper.Map<global::ExamManagement.Domain.Shared.Enums.EquipmentType[]>(equipmentType);

        return await _repository.ExecuteAsync(async ctx =>
        {
            // Contains over the mapped array selects rows of any requested type; an empty input
            // matches no rows.
            var x = await ctx.Equipments.Where(e => eType.Contains(e.EquipmentType)).ToArrayAsync();
            return _mapper.Map<Equipment[]>(x);
        });
    }

    public async Task DeleteAsync(EquipmentType type)
    {
        var eType = _mapper.Map<global::ExamManagement.Domain.Shared.Enums.EquipmentType>(type);
        await _repository.ExecuteAsync(async ctx =>
        {
            var d = await ctx.Equipments.FirstOrDefaultAsync(i => i.EquipmentType == eType);
            // A missing type is ignored without error, and only the first matching record is
            // deleted.
            if (d != null)
            {
                ctx.Equipments.Remove(d);
                await ctx.SaveChangesAsync();
            }
        });
    }
}
