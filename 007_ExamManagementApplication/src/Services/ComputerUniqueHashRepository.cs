/*
 * Returns a stable per-database identifier. It reads the first ComputerUniqueHash row, then turns
 * that row's Id into text, hashes it with GetMd5Hash and passes the result through
 * NormalizeComputerUniqueHas.
 */
using ExamManagement.Ef;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Shared.Application.Utils;
using ExamManagement.Domain.Shared.Entities;
using Shared.Application.Contracts.Services;

namespace ExamManagement.Application.Services;

internal class ComputerUniqueHashRepository : Repository<ExamManagementDbContext>, IComputerUniqueHashRepository
{
    public ComputerUniqueHashRepository(IDbContextFactory<ExamManagementDbContext> ctx, ILogger<Repository<ExamManagementDbContext>> logger) : base(ctx, logger) { }

    public async Task<string> GetComputerUniqueHashAsync()
    {
        return await ExecuteAsync(async ctx =>
        {
            var comp = await ctx.ComputerUniqueHash.FirstOrDefaultAsync();
            // An empty table gets a new row saved here, so later calls read that same row and
            // return the same string.
            if (comp == null)
            {
                comp = new ComputerUniqueHash();

                await ctx.AddAsync(comp);
                await ctx.SaveChangesAsync();
            }

            return comp.Id.ToString().GetMd5Hash().NormalizeComputerUniqueHas();
        });
    }
}
