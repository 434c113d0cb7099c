/*
 * Returns help content for a scan auditorium exam. It reads the module type, auditorium code and
 * subject code for the exam in one projected query. It then looks the subject up in the
 * scheduler's list to get its blank set type. Finally it asks the help resource service for the
 * text matching that blank set, the module type and whether the auditorium is the staff one.
 */
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Scan.Domain.Shared.Contracts.Helps;
using Scan.Ef;
using Scheduler.Core.Async;
using Scan.Domain.Shared.Entities;
using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using Scan.Domain.Shared.Enums;

namespace Scan.Application.Services;

internal class HelpService : Scan.Application.Contracts.Services.IHelpService
{
    private readonly IHelpResourceService _helpResource;
    private readonly IRepository<ScanDbContext> _repository;
    private readonly IScheduleManager _scheduleManager;

    public HelpService(IRepository<ScanDbContext> repository, IScheduleManager scheduleManager, IHelpResourceService helpResource)
    {
        _repository = repository;
        _scheduleManager = scheduleManager;
        _helpResource = helpResource;
    }

    public async Task<string> GetHelpAsync(int scanAuditoriumExamId)
    {
        // The projection fetches only three values instead of loading the related entities;
        // FirstOrDefaultAsync gives null when no exam has this id.
        var info = await _repository.ExecuteAsync(async ctx => await ctx.ScanAuditoriumExams
            .Where(sae => sae.Id == scanAuditoriumExamId)
            .Select(sae => new
            {
                // Экзамен какого модуля
                sae.Auditorium.ExamModule.ModuleType,
                AuditoriumCode = sae.Auditorium.Code,
                sae.Auditorium.ExamModule.Exam.SubjectCode
            })
            .FirstOrDefaultAsync());

        if (info == null)
            throw new InvalidOperationException($"Не удалось получить информацию по экзамену.");

        // The whole subject list is fetched and filtered in memory, and the first subject with a
        // matching code is used.
        var subject = (await _scheduleManager.GetSubjectsAsync()).FirstOrDefault(s => s.SubjectCode == info.SubjectCode);
        if (subject == null)
            throw new InvalidOperationException($"В справочнике отсутствует предмет с кодом {info.SubjectCode}.");
        BlankSetType blankSetType = subject.BlankSetType;
        // A missing auditorium code becomes 0 before it is compared with the Staff code.
        int auditoriumCode = info.AuditoriumCode.GetValueOrDefault();
        return await _helpResource.GetHelpResourceAsync(blankSetType, info.ModuleType, auditoriumCode == (int)AuditoriumCodes.Staff);
    }
}
