/*
 * Stores, reads and removes the token certificate linked to an exam module. Saving replaces every
 * certificate row of the module with the new one inside a transaction. Reading projects the first
 * matching row directly into the TokenCertificate model through AutoMapper's ProjectTo. Deletion
 * removes all rows of the module without a transaction.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Crypto.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using System.Linq;
using System.Threading.Tasks;

namespace ExamManagement.Application.Services
{
    internal class TokenCertificateService: ITokenCertificateService
    {
        private readonly IMapper _mapper;
        private readonly IRepository<ExamManagementDbContext> _repository;
        public TokenCertificateService(IMapper mapper, IRepository<ExamManagementDbContext> repository)
        {
            _mapper = mapper;
            _repository = repository;
        }

        public async Task<TokenCertificate> GetTokenCertificateAsync(int examModuleId)
        {
            // ProjectTo turns the mapping into part of the database query, so entities are not
            // tracked. When no certificate matches, the result is null.
            return await _repository.ExecuteAsync(
                async ctx => await ctx.TokenCertificates
                .Where(c => c.ExamModuleId == examModuleId)
                .ProjectTo<TokenCertificate>(_mapper.ConfigurationProvider)
                .FirstOrDefaultAsync());
        }

        public async Task SaveTokenCertificateAsync(int examModuleId, TokenCertificate tokenCertificate)
        {
            // Mapping and setting the module id happen before the callback, so the examModuleId
            // argument overrides whatever the model carries.
            var entity = _mapper.Map<Domain.Shared.Entities.TokenCertificate>(tokenCertificate);
            entity.ExamModuleId = examModuleId;

            await _repository.ExecuteAsync(async ctx =>
            {
                await using var tran = await ctx.Database.BeginTransactionAsync();

                var certForDeletion = await ctx.TokenCertificates.Where(c => c.ExamModuleId == examModuleId).ToListAsync();
                if(certForDeletion.Any())
                {
                    ctx.RemoveRange(certForDeletion);
                    // Old rows are removed before the insert within the same transaction. If the
                    // insert fails, the transaction is disposed without a commit and the previous
                    // certificate stays in place.
                    await ctx.SaveChangesAsync();
                }

                await ctx.AddAsync(entity);
                await ctx.SaveChangesAsync();

                await tran.CommitAsync();
            });
        }
        public async Task DeleteTokenCertificateAsync(int examModuleId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                // When the module has no certificate, nothing is removed and no save is made.
                var certForDeletion = await ctx.TokenCertificates.Where(c => c.ExamModuleId == examModuleId).ToListAsync();
                if (certForDeletion.Any())
                {
                    ctx.RemoveRange(certForDeletion);
                    await ctx.SaveChangesAsync();
                }
            });
        }
    }
}
