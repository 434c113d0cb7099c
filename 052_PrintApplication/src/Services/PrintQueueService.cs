/*
 * Manages print queues for an exam module. A request records how many sets are to be printed, its
 * queue items move through print statuses, and the request is closed once enough items are
 * Printed. Each method does its database work inside the repository's ExecuteAsync with a
 * PrintDbContext, and AutoMapper converts between domain entities and contract models. The usual
 * order is: create a request, add items to it, set their statuses, then call
 * ClosePrintRequestIfCompletedAsync. RemovePrintRequestsAsync deletes all of a module's requests
 * together with their items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Kim.Extension;
using Print.Application.Contracts.Enums;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Ef;
using Repository.Ef;
using Shared.Application.Contracts.Services;

namespace Print.Application.Services;

internal class PrintQueueService : IPrintQueueService
{
    private readonly IRepository<PrintDbContext> _repository;
    private readonly ILogger<PrintQueueService> _logger;
    private readonly IMapper _mapper;

    public PrintQueueService(IConfigurationService configService, IRepository<PrintDbContext> repository,
        ILogger<PrintQueueService> logger, IMapper mapper)
    {
        _repository = repository;
        _logger = logger;
        _mapper = mapper;
    }

    /// <summary>
    /// Refuses to create a request while any item of the module is still Active or any of its
    /// requests is incomplete, so a module's requests follow one another.
    /// </summary>
    public async Task<PrintKimRequest> CreatePrintKimRequestAsync(int examModuleId, int setsCount)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // имеются ранее созданные очереди печати, успешно сформированные (записаны) и не распечатанные
            if (await ctx.KimPrintRequests
                .Where(r => r.ExamModuleId == examModuleId)
                .SelectMany(r => r.KimPrints)
                .AnyAsync(i => i.Status == Print.Domain.Shared.Enums.PrintKimStatus.Active))
                throw new InvalidOperationException("Необходимо подтвердить все ранее отправленные на печать ИК");

            // имеются незавершенные очереди печати
            if (await ctx.KimPrintRequests.Where(r => r.ExamModuleId == examModuleId).AnyAsync(r => !r.IsCompleted))
                throw new InvalidOperationException("Есть незавершенная очередь печати.");

            // The IsMain lookup and the insert share an explicit transaction. The commit runs only
            // after SaveChangesAsync succeeds, so a failed save leaves nothing committed.
            var tran = await ctx.Database.BeginTransactionAsync();
            try
            {
                // определяем это первый запрос/очередь по данной теме экзамена
                var isMain = !await ctx.KimPrintRequests.AnyAsync(r => r.ExamModuleId == examModuleId);

                var entity = new Print.Domain.Shared.Entities.PrintKimRequest
                {
                    ExamModuleId = examModuleId,
                    SetsCount = setsCount,
                    RequestDate = DateTime.Now,
                    IsMain = isMain
                };

                await ctx.AddAsync(entity);

                await ctx.SaveChangesAsync();
                await tran.CommitAsync();

                return _mapper.Map<PrintKimRequest>(entity);
            }
            finally
            {
                // The transaction is disposed in finally on every path; if an exception skipped
                // the commit, disposing it rolls the transaction back.
                await tran.DisposeAsync();
            }
        });
    }

    /// <summary>
    /// Runs the same Active-item query as the first guard in CreatePrintKimRequestAsync, so a true
    /// result means creating a request would throw.
    /// </summary>
    public async Task<bool> HasInCompletedKimPrintsAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(ctx =>
            ctx.KimPrintRequests
                .Where(r => r.ExamModuleId == examModuleId)
                .SelectMany(r => r.KimPrints)
                .AnyAsync(i => i.Status == Print.Domain.Shared.Enums.PrintKimStatus.Active)
        );
    }

    public async Task<List<PrintKimRequest>> GetPrintKimRequestsAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var list = await ctx.KimPrintRequests
                .Include(r => r.KimPrints)
                .Where(r => r.ExamModuleId == examModuleId)
                .ToListAsync();

            return _mapper.Map<List<PrintKimRequest>>(list);
        });
    }

    /// <summary>
    /// Loads the module's incomplete request with its items. Because creation is refused while a
    /// request is incomplete, this is normally the request currently being printed.
    /// </summary>
    public async Task<PrintKimRequest> GetActivePrintRequestAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var request = await ctx.KimPrintRequests
                .Include(r => r.KimPrints)
                .Where(r => r.ExamModuleId == examModuleId && !r.IsCompleted)
                .FirstOrDefaultAsync();
            return _mapper.Map<PrintKimRequest>(request);
        });
    }

    /// <summary>
    /// FirstAsync throws when no request has this id, instead of yielding null.
    /// </summary>
    public async Task<PrintKimRequest> GetPrintKimRequestAsync(int printKimRequestId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var request = await ctx.KimPrintRequests
                .Include(r => r.KimPrints)
                .Where(r => r.Id == printKimRequestId)
                .FirstAsync();

            return _mapper.Map<PrintKimRequest>(request);
        });
    }

    /// <summary>
    /// The entity is mapped back after saving, so values assigned on save, such as the key, appear
    /// in the returned item.
    /// </summary>
    public async Task<KimPrintItem> CreatePrintQueueItemAsync(KimPrintItem item)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var entity = _mapper.Map<Print.Domain.Shared.Entities.KimPrint>(item);
            await ctx.KimPrints.AddAsync(entity);
            await ctx.SaveChangesAsync();

            return _mapper.Map<KimPrintItem>(entity);
        });
    }

    public async Task<KimPrintItem> SetPrintQueueItemStatusAsync(int kimPrintId, PrintKimStatus status)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // The contract status is mapped to the domain enum for storing. The break check below
            // compares the stored domain status with the incoming contract status.
            var newStatus = _mapper.Map<Domain.Shared.Enums.PrintKimStatus>(status);
            var entity = await ctx.KimPrints.FirstOrDefaultAsync(k => k.Id == kimPrintId);
            if (entity == null)
                throw new InvalidOperationException($"KimPrint not found by id {kimPrintId}.");

            // когда печать прервана по некоторой причине, устанавливаем перерыв после печати
            if (entity.Status == Print.Domain.Shared.Enums.PrintKimStatus.Active
                && status != PrintKimStatus.Printed
                && status != PrintKimStatus.BreakAfterPrinting)
            {
                entity.BreakAfterPrint = true;
            }
            
            // The log is written before the change and names the new status by its description.
            _logger.LogInformation($"КИМ {entity.KimNumber}, экземпляр {entity.Order} помечен как {newStatus.GetDescription()}");
            entity.Status = newStatus;
            entity.ChangeStatusDate = DateTime.Now;

            await ctx.SaveChangesAsync();

            return _mapper.Map<KimPrintItem>(entity);
        });
    }

    public async Task<bool> ClosePrintRequestIfCompletedAsync(int kimPrintRequestId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // проверяем все ли комплекты напечатаны
            var rec = await ctx.KimPrintRequests
                .Where(r => r.Id == kimPrintRequestId)
                .Select(r => new
                {
                    Request = r,
                    SuccesfulCount = r.KimPrints.Count(k => k.Status == Print.Domain.Shared.Enums.PrintKimStatus.Printed)
                })
                .FirstOrDefaultAsync();

            // Closes the request only when the Printed count reaches SetsCount and the request is
            // not yet completed. With SetsCount 3, three Printed items close it and return true,
            // while two return false. A missing request makes rec null, and the lifted comparison
            // then gives false. An already completed request also returns false, so true is
            // returned only on the call that closes it.
            if (rec?.SuccesfulCount >= rec?.Request.SetsCount && rec?.Request.IsCompleted != true)
            {
                var req = rec.Request;
                req.IsCompleted = true;
                req.CompleteDate = DateTime.Now;
                ctx.Update(req);
                await ctx.SaveChangesAsync();

                return true;
            }

            return false;
        });
    }

    public async Task<List<KimPrintItem>> GetPrintQueueItemsAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Covers the items of every request of the module, with the newest PrintDate first.
            var entites = await ctx.KimPrints
                .Where(k => k.KimPrintRequest.ExamModuleId == examModuleId)
                .OrderByDescending(k => k.PrintDate)
                .ToListAsync();

            return _mapper.Map<List<KimPrintItem>>(entites);
        });
    }

    public async Task RemovePrintRequestsAsync(int examModuleId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var list = await ctx.KimPrintRequests
                .Include(r => r.KimPrints)
                .Where(r => r.ExamModuleId == examModuleId)
                .ToListAsync();

            if (list.Any())
            {
                // Items and requests are removed in a single SaveChangesAsync call. Nothing is
                // saved when the module has no requests.
                ctx.RemoveRange(list.SelectMany(r => r.KimPrints));
                ctx.RemoveRange(list);
                await ctx.SaveChangesAsync();
            }
        });
    }
}
