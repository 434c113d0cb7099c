/*
 * Records and reads end-of-exam protocols and journals for an exam module, working through the EF
 * Core context that the repository's ExecuteAsync supplies. The two Register methods first look up
 * the module, and if it is absent they log an error and throw InvalidOperationException. Otherwise
 * they insert a new row stamped with local time and return it mapped to the contract model. The
 * two Get methods return the newest non-deleted row for the module, so a later registration
 * supersedes earlier ones. When no row exists, the null entity is passed to the mapper.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Shared.Application.Contracts.Enums;
using DomainModuleType = ExamManagement.Domain.Shared.Enums.ModuleType;

namespace ExamManagement.Application.Services;

internal class FinishExamService : IFinishExamService
{
    private readonly ILogger<FinishExamService> _logger;
    private readonly IRepository<ExamManagementDbContext> _repository;
    private readonly IMapper _mapper;

    public FinishExamService(IMapper mapper,
        ILogger<FinishExamService> logger,
        IRepository<ExamManagementDbContext> repository)
    {
        _mapper = mapper;
        _logger = logger;
        _repository = repository;
    }

    public async Task<ExamProtocol> RegisterExamProtocolAsync(int examModuleId, EndExamReason reason, ModuleType? moduleType = null)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var module = await ctx.ExamModules.FindAsync(examModuleId);

            if (module == null)
            {
                _logger.LogError($"Exam module not found by Id {examModuleId}.");
                throw new InvalidOperationException("Не удалось найти модуль.");
            }

            // An explicit moduleType overrides the module's own type. When moduleType is null, the
            // protocol inherits module.ModuleType.
            var entity = new Domain.Shared.Entities.ExamProtocol
            {
                ExamModuleId = examModuleId,
                ModuleType = moduleType.HasValue
                    ? _mapper.Map<DomainModuleType>(moduleType)
                    : module.ModuleType,
                CreateDate = DateTime.Now,
                EndExamReason = _mapper.Map<Kim.Common.Infrastructure.Enums.EndExamReason>(reason)
            };
            
            await ctx.AddAsync(entity);
            // The lookup, insert and save all run inside one ExecuteAsync callback, so they share
            // the same context.
            await ctx.SaveChangesAsync();
            
            return _mapper.Map<ExamProtocol>(entity);
        });
    }

    public async Task<ExamJournal> RegisterJournalAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var module = await ctx.ExamModules.FindAsync(examModuleId);

            if (module == null)
            {
                _logger.LogError($"Exam module not found by Id {examModuleId}.");
                throw new InvalidOperationException("Не удалось найти модуль.");
            }

            var entity = new Domain.Shared.Entities.ExamJournal()
            {
                ExamModuleId = examModuleId,
                CreateDate = DateTime.Now,
            };
            
            await ctx.AddAsync(entity);
            await ctx.SaveChangesAsync();
            
            return _mapper.Map<ExamJournal>(entity);
        });
    }

    public async Task<ExamProtocol> GetExamProtocolAsync(int examModuleId, ModuleType? moduleType = null)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var mt = _mapper.Map<DomainModuleType?>(moduleType);
            
            var entity = await ctx.ExamProtocols
                .Where(i => i.ExamModuleId == examModuleId)
                .Where(i => !i.IsDeleted)
                .Where(i => !mt.HasValue || (int?)i.ModuleType == (int?)mt)
                .OrderByDescending(i => i.CreateDate)
                .FirstOrDefaultAsync();

            return _mapper.Map<ExamProtocol>(entity);
        });
    }
    
    public async Task<ExamJournal> GetJournalAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var entity = await ctx.ExamJournals
                .Where(i => i.ExamModuleId == examModuleId)
                .Where(i => !i.IsDeleted)
                .OrderByDescending(i => i.CreateDate)
                .FirstOrDefaultAsync();

            return _mapper.Map<ExamJournal>(entity);
        });
    }
}
