/*
 * Lists, adds and removes the exams stored for the station, mapping Exam entities to StationExam
 * models through AutoMapper. Each operation runs in its own repository ExecuteAsync callback with
 * no explicit transaction. Creation returns the saved entity mapped back, so the caller receives
 * the stored state rather than its own input.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Shared.Ef.Extensions;
using System.Threading.Tasks;

namespace ExamManagement.Application.Services
{
    internal class StationExamsService : IStationExamsService
    {
        private readonly IRepository<ExamManagementDbContext> _repository;
        private readonly IMapper _mapper;

        public StationExamsService(IRepository<ExamManagementDbContext> repository, IMapper mapper)
        {
            _repository = repository;
            _mapper = mapper;
        }

        public async Task<List<StationExam>> GetStationExamsAsync()
        {
            return await _repository.ExecuteAsync(async ctx => _mapper.Map<List<StationExam>>(await ctx.Exams.ToListAsync()));
        }

        public async Task<StationExam> CreateStationExamAsync(StationExam stationExam)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var entity = _mapper.Map<Exam>(stationExam);

                await ctx.Exams.AddAsync(entity);
                // Saving before mapping back lets the returned model carry the key generated for
                // the new row.
                await ctx.SaveChangesAsync();

                return _mapper.Map<StationExam>(entity);

            });
        }

        public async Task DeleteStationExamAsync(int stationExamId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                // A stub holding only the key is passed to ctx.Delete, an extension from
                // Shared.Ef.Extensions, and SaveChangesAsync then persists the removal.
                ctx.Delete(new Exam() { Id = stationExamId});
                await ctx.SaveChangesAsync();
            });
        }
    }
}
