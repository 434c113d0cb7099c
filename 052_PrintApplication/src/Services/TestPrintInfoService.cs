/*
 * Reads and writes test-print records for exam modules through the print database context. Each
 * save adds a new row, so a module keeps a history. GetAsync reads the row with the latest
 * PrintDate. ResetAsync can clear the success flag on that same row. Records are turned into
 * PrintKimInfo by AutoMapper projection or mapping.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Entities;
using Print.Ef;
using Repository.Ef;
using System.Threading.Tasks;

namespace Print.Application.Services
{
    internal class TestPrintInfoService : ITestPrintInfoService
    {
        private readonly IMapper _mapper;
        private readonly IRepository<PrintDbContext> _repository;

        public TestPrintInfoService(IRepository<PrintDbContext> repository, IMapper mapper)
        {
            _repository = repository;
            _mapper = mapper;
        }

        public async Task<PrintKimInfo?> GetAsync(int examModuleId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var query = ctx.TestPrints.Where(i => i.ExamModuleId == examModuleId)
                                          .OrderByDescending(i => i.PrintDate);
                // ProjectTo turns the mapping into the query itself. The result is null when the
                // module has no test prints.
                return await _mapper.ProjectTo<PrintKimInfo>(query).FirstOrDefaultAsync();
            });
        }

        public async Task<PrintKimInfo> SaveAsync(PrintKimInfo printKimInfo)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                // Always inserts a new row, even for a module that already has one; the newest
                // PrintDate decides what GetAsync returns.
                var entity = _mapper.Map<TestPrint>(printKimInfo);
                await ctx.TestPrints.AddAsync(entity);
                await ctx.SaveChangesAsync();
                // Mapped after SaveChangesAsync, so values the database fills in on insert are
                // included in the result.
                return _mapper.Map<PrintKimInfo>(entity);
            });
        }

        public async Task ResetAsync(int examModuleId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var record = await ctx.TestPrints.Where(i => i.ExamModuleId == examModuleId)
                                          .OrderByDescending(i => i.PrintDate)
                                          .FirstOrDefaultAsync();
                // Only the newest record changes, and only when it was successful. Older rows and
                // modules without records are left alone. After a reset, TestPrintChecker sees the
                // step as not completed.
                if (record?.Success == true)
                {
                    record.Success = false;
                    await ctx.SaveChangesAsync();
                }
            });
        }
    }
}
