/*
 * Keeps one token file in the Tokens table. Reads take the first row through the repository and
 * map it with AutoMapper. A save deletes every existing row before it inserts the new one. The
 * reads use FirstOrDefault with no ordering, so they depend on the table holding at most one row.
 * Each call runs its own query inside the repository's Execute or ExecuteAsync callback.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;

namespace ExamManagement.Application.Services;

/// <summary>
/// The station's token file: one row of the Tokens table.
/// </summary>
internal class TokenFileService : ITokenFileService, ITokenRepository
{
    private readonly IRepository<ExamManagementDbContext> _repository;
    private readonly IMapper _mapper;

    public TokenFileService(IRepository<ExamManagementDbContext> repository, IMapper mapper)
    {
        _repository = repository;
        _mapper = mapper;
    }

    public async Task<TokenFileInfo?> GetTokenInfoAsync() =>
        await _repository.ExecuteAsync(async ctx => _mapper.Map<TokenFileInfo?>(await ctx.Tokens.FirstOrDefaultAsync()));

    /// <summary>
    /// Runs the same first-row query as GetTokenInfoAsync but maps the row to TokenFile instead of
    /// TokenFileInfo.
    /// </summary>
    public async Task<TokenFile?> GetTokenAsync() =>
        await _repository.ExecuteAsync(async ctx => _mapper.Map<TokenFile?>(await ctx.Tokens.FirstOrDefaultAsync()));

    public TokenFile? GetToken() => _repository.Execute(ctx => _mapper.Map<TokenFile?>(ctx.Tokens.FirstOrDefault()));

    public async Task<TokenFileInfo?> SaveTokenAsync(TokenFileInfo tokenFileInfo)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Marks every stored row for deletion. With the add below and the single
            // SaveChangesAsync, the table ends with only the new row.
            ctx.Tokens.RemoveRange(ctx.Tokens);
            var entity = _mapper.Map<Domain.Shared.Entities.TokenFile>(tokenFileInfo);
            await ctx.Tokens.AddAsync(entity);
            await ctx.SaveChangesAsync();
            // Mapped only after saving, because the database sets the entity's autoincrement Id
            // during SaveChangesAsync.
            return _mapper.Map<TokenFileInfo>(entity);
        });
    }
}
