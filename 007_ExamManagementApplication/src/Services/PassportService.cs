/*
 * Creates or updates the passport attached to an exam module and reads it back, mapping between
 * PassportItem models and Passport entities through AutoMapper. Both methods run inside the
 * repository's ExecuteAsync callback and load the module with its Passport navigation included.
 * Creation uses an explicit transaction, so a newly inserted passport and the module's link to it
 * are committed or rolled back together.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ExamManagement.Application.Services
{
    public class PassportService : IPassportService
    {
        private readonly IRepository<ExamManagementDbContext> _repository;
        private readonly IMapper _mapper;

        public PassportService(IRepository<ExamManagementDbContext> repository, IMapper mapper)
        {
            _repository = repository;
            _mapper = mapper;
        }


        public async Task<PassportItem> CreatePassportAsync(int examModuleId, PassportItem dto)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                await using var transaction = await ctx.Database.BeginTransactionAsync();

                try
                {
                    var examModule = await ctx.ExamModules.
                        Include(m => m.Passport).
                        FirstOrDefaultAsync(m => m.Id == examModuleId);

                    if (examModule == null)
                        throw new InvalidOperationException("Модуль не найден");

                    var passport = examModule.Passport;

                    if (passport == null)
                    {
                        // A new passport is saved first so that its generated Id exists before it
                        // is written into the module's PassportId. The second SaveChangesAsync
                        // below then persists that link.
                        passport = _mapper.Map<Passport>(dto);
                        await ctx.Passports.AddAsync(passport);
                        await ctx.SaveChangesAsync();

                        examModule.PassportId = passport.Id;
                    }
                    else
                    {
                        // Mapping onto the tracked entity updates it in place, so the shared
                        // SaveChangesAsync below writes the changes.
                        passport = _mapper.Map(dto, passport);
                    }

                    await ctx.SaveChangesAsync();
                    await transaction.CommitAsync();

                    return _mapper.Map<PassportItem>(passport);
                }
                catch
                {
                    // Any failure, including the missing-module exception, undoes an already
                    // inserted passport before the exception is rethrown.
                    await transaction.RollbackAsync();
                    throw;
                }
            });

        }

        public async Task<PassportItem> GetPassportAsync(int examModuleId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var passport = await ctx.ExamModules
                .Include(m => m.Passport)
                .FirstOrDefaultAsync(m => m.Id == examModuleId);

                // Returns null both when the module does not exist and when it has no passport.
                return passport?.Passport == null ? null : _mapper.Map<PassportItem>(passport.Passport);
            });
        }
    }
}
