/*
 * Keeps one base working-directory path in the database and creates it on disk when none is
 * stored. Under that base it derives a per-exam subfolder named after the exam module's date.
 * Deleting and checking a subfolder both need the stored base path and the exam module looked up
 * by id. The two methods differ in how they handle a missing one.
 */
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Services;
using Kege.Ef;
using Kege.Domain.Shared.Entities;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using ExamManagement.Application.Contracts.Services;
using Microsoft.Extensions.Logging;

namespace Kege.Application.Services;

public class WorkingDirectoryService : IWorkingDirectoryService
{
    private readonly IRepository<KegeDbContext> _repository;
    private readonly IExamModulesService _examModulesService;
    private readonly ILogger<WorkingDirectoryService> _logger;

    public WorkingDirectoryService(IRepository<KegeDbContext> repository, IExamModulesService examModulesService, ILogger<WorkingDirectoryService> logger)
    {
        _repository = repository;
        _examModulesService = examModulesService;
        _logger = logger;
    }

    public async Task<PathResponse?> GetWorkingDirectoryAsync()
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Only the first row is read, with no ordering applied. The stored path is treated as
            // a single setting.
            var directory = await ctx.KegeWorkingDirectory.FirstOrDefaultAsync();
            return directory is null ? null : new PathResponse { Path = directory.Path };
        });
    }

    public async Task<PathResponse> CreateWorkingDirectoryAsync()
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // An existing record is returned as is, without checking or creating the folder on
            // disk.
            var deviceDirectory = await GetWorkingDirectoryAsync();
            if (deviceDirectory is not null)
            {
                return deviceDirectory;
            }

            // The new base is the "KEGEfiles" folder in the current user's profile directory.
            // CreateDirectory leaves an already existing folder in place.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "KEGEfiles");
            Directory.CreateDirectory(folder);

            var newDirectory = new KegeWorkingDirectory { Path = folder };

            ctx.KegeWorkingDirectory.Add(newDirectory);

            await ctx.SaveChangesAsync();

            return new PathResponse { Path = newDirectory.Path };
        });
    }

    public async Task DeleteExamWorkingDirectoryAsync(int examModuleId)
    {
        var baseDirectory = await GetWorkingDirectoryAsync();
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        // A missing base path or exam module makes deletion a silent no-op.
        if (baseDirectory is null || examModule is null)
        {
            return;
        }

        // The subfolder depends only on the exam date, so modules sharing a date share one folder,
        // and deleting it removes it for all of them.
        var folder = BuildExamWorkingPath(baseDirectory.Path, examModule.ExamDate);
        try
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
        catch
        {
            // The error is logged and swallowed, so the caller cannot tell whether the folder was
            // removed.
            _logger.LogError($"Can't remove folder {folder}.");
        }        
    }

    public async Task<bool> IsExamWorkingDirectoryExistsAsync(int examModuleId)
    {
        // The module is looked up first, and a missing module or a missing base path throws
        // InvalidOperationException instead of returning false.
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId) ?? throw new InvalidOperationException("Модуль не найден");
        var baseDirectory = await GetWorkingDirectoryAsync() ?? throw new InvalidOperationException("Рабочая папка модуля не найдена");
        var folder = BuildExamWorkingPath(baseDirectory.Path, examModule.ExamDate);
        return Directory.Exists(folder);
    }

    private static string BuildExamWorkingPath(string basePath, DateTime examDate)
    {
        // The folder name is year.month.day with zero-padded month and day. The time of day is
        // dropped.
        return Path.Combine(basePath, examDate.ToString("yyyy.MM.dd"));
    }
}
