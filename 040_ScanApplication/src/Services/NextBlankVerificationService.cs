/*
 * Finds scans in one auditorium exam whose stored next-blank barcode points to no scan in that
 * same set, so those links can be checked and corrected, then writes corrected barcodes back. The
 * lookup loads candidates from the database and does the matching in memory. The two save
 * overloads reload scans by id and commit with one SaveChanges per call.
 */
using Scan.Ef;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Kim.Common.Infrastructure.Enums;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Extensions;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Extensions;
using Scan.Domain.Shared.Models.ScanStatistic;

namespace Scan.Application.Services
{
    internal class NextBlankVerificationService : INextBlankVerificationService
    {
        private readonly IRepository<ScanDbContext> _repository;

        public NextBlankVerificationService(IRepository<ScanDbContext> repository)
        {
            _repository = repository;
        }

        public async Task<List<Bo2VerificationModel>> GetBo2ForVerificationAsync(int scanExamAuditoriumId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                // Candidates are non-deleted scans of the given auditorium exam whose blank type
                // sets no bit outside Bo2 (a zero BlankType also passes HasFlag) and whose
                // bad-format flags lack DefaultMarkSum.
                var bo2List = await ctx.Scans
                    .Where(s => !s.IsDeleted)
                    .Where(s => s.ScanSession.AuditoriumExamId == scanExamAuditoriumId)
                    .Where(s => BlankBarcodeType.Bo2.HasFlag(s.BlankType))
                    .Where(s => !s.BadFormatType.HasFlag(BadFormatType.DefaultMarkSum))
                    .ToListAsync();

                var result = bo2List
                    .Where(b => !string.IsNullOrEmpty(b.NextBlankEan13))
                    .Where(b => bo2List.All(i =>
                        !string.Equals(i.GetEan13(), b.NextBlankEan13.Trim(), StringComparison.InvariantCultureIgnoreCase)))
                    .Select(b => new Bo2VerificationModel
                    {
                        ScanId = b.Id,
                        NextBlankBarocde = b.NextBlankEan13
                    }).ToList();

                return result;
            });
        }

        public async Task SaveAsync(List<Bo2VerificationModel> models)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var ids = models.Select(m => m.ScanId).ToList();
                var scans = await ctx.Scans.Where(s => ids.Contains(s.Id)).ToListAsync();
                foreach (var scan in scans)
                {
                    // If several models share a ScanId, the first one wins; ids with no scan are
                    // ignored, and the value is saved without trimming.
                    scan.NextBlankEan13 = models.First(m => m.ScanId == scan.Id).NextBlankBarocde;
                }

                await ctx.SaveChangesAsync();
            });
        }

        public async Task SaveAsync(Bo2VerificationModel model)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var scan = await ctx.Scans.FirstOrDefaultAsync(s => s.Id == model.ScanId);
                if (scan == null)
                    return;

                // A missing scan returns silently; the barcode must be non-null because it is
                // trimmed before saving.
                scan.NextBlankEan13 = model.NextBlankBarocde.Trim();
                await ctx.SaveChangesAsync();
            });
        }
    }
}
