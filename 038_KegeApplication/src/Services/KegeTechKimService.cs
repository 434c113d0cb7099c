/*
 * Loads and upserts technical KIM records by Id. Mapping runs between the contract model and the
 * database entity through AutoMapper, inside repository-scoped context calls.
 */
using AutoMapper;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Services;
using Kege.Ef;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using KegeTechKimEntity = Kege.Domain.Shared.Entities.KegeTechKim;

namespace Kege.Application.Services;

internal class KegeTechKimService : IKegeTechKimService
{
	private readonly IMapper _mapper;
	private readonly IRepository<KegeDbContext> _repository;

	public KegeTechKimService(IRepository<KegeDbContext> repository, IMapper mapper)
	{
		_repository = repository;
		_mapper = mapper;
	}

	public async Task<KegeTechKim> GetAsync(int examModuleId)
	{
		return await _repository.ExecuteAsync(async ctx =>
		{
			// The examModuleId argument is matched against the entity's Id.
			var item = await ctx.KegeTechKims.FirstOrDefaultAsync(i => i.Id == examModuleId);
			return _mapper.Map<KegeTechKim>(item);
		});
	}
	public async Task<KegeTechKim> SaveAsync(KegeTechKim techKim)
	{
		return await _repository.ExecuteAsync(async ctx =>
		{
			var item = await ctx.KegeTechKims.FirstOrDefaultAsync(i => i.Id == techKim.Id);

			// New and updated rows are stamped with local time from DateTime.Now.
			var nowTime = DateTime.Now;
			if (item is null)
			{
				var newKimDbEntity = _mapper.Map<KegeTechKimEntity>(techKim);
				newKimDbEntity.UpdateDateTime = nowTime;
				await ctx.AddAsync(newKimDbEntity);
				item = newKimDbEntity;
			}
			else
			{
				// Copies the incoming values onto the tracked entity, so SaveChangesAsync writes
				// them as an update.
				_mapper.Map(techKim, item);
				item.UpdateDateTime = nowTime;
			}
			await ctx.SaveChangesAsync();

			// Mapping happens after the save, so values set by the save appear in the result.
			return _mapper.Map<KegeTechKim>(item);
		});
	}
}
