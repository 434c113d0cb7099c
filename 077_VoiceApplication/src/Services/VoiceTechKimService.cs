/*
 * Reads, upserts and deletes VoiceTechKim rows inside a context supplied by the repository's
 * ExecuteAsync, and converts between domain entities and contract models with AutoMapper. Each
 * operation runs its query and any save within a single ExecuteAsync callback.
 */
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Entities;
using Voice.Ef;
using VoiceTechKim = Voice.Application.Contracts.Models.VoiceTechKim;

namespace Voice.Application.Services;

[ExcludeFromCodeCoverage]
internal class VoiceTechKimService : IVoiceTechKimService
{
    private readonly IMapper _mapper;
    private readonly IRepository<VoiceDbContext> _repository;

    public VoiceTechKimService(IRepository<VoiceDbContext> repository, IMapper mapper)
    {
        _repository = repository;
        _mapper = mapper;
    }

    public async Task<VoiceTechKim> GetAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Id is matched against the exam module id, and when no row exists AutoMapper's
            // default behaviour maps the null entity to a null result.
            var techKim = await ctx.VoiceTechKims.FirstOrDefaultAsync(i => i.Id == examModuleId);
            return _mapper.Map<VoiceTechKim>(techKim);
        });
    }

    public async Task<VoiceTechKim> SaveAsync(VoiceTechKim techKim)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var item = await ctx.VoiceTechKims.FirstOrDefaultAsync(i => i.Id == techKim.Id);
            var updateTime = DateTime.Now;
            if (item is null)
            {
                // A new row is built from the model, stamped and added, and item then points to it
                // so the returned model reflects the saved entity.
                var data = _mapper.Map<Domain.Shared.Entities.VoiceTechKim>(techKim);

                data.UpdateDateTime = updateTime;
                await ctx.AddAsync(data);
                item = data;
            }
            else
            {
                // Mapping onto the tracked entity updates it in place, so SaveChangesAsync
                // persists the changed fields.
                _mapper.Map(techKim, item);
                item.UpdateDateTime = updateTime;
            }

            await ctx.SaveChangesAsync();

            return _mapper.Map<VoiceTechKim>(item);
        });
    }

    public async Task RemoveAsync(int examModuleId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var kim = await ctx.VoiceTechKims.FirstOrDefaultAsync(i => i.Id == examModuleId);
            // A missing row is a no-op, and no save is issued.
            if (kim != null)
            {
                ctx.Remove(kim);

                await ctx.SaveChangesAsync();
            }
        });
    }
}
