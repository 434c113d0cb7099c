/*
 * Export operations for an exam module: a usage check, a list of exams, answer export and tech
 * export to a path, and two checks of the recorded answers under a path, each returning a
 * CheckRecordResult.
 */
using Voice.Application.Contracts.Models;
using Voice.Domain.Shared.Models.Export;

namespace Voice.Application.Contracts.Services;

public interface IVoiceExportService
{
    Task<bool> IsUsedAsync(int examModuleId);
    Task<List<VoiceExamExportItem>> GetListAsync(int examModuleId);
    Task ExportAsync(int examModuleId, string path);
    Task TechExportAsync(int examModuleId, string path);
    Task<CheckRecordResult> CheckExistingAnswers(int examModuleId, string path);
    Task<CheckRecordResult> VerifyAnswersIntegrity(int examModuleId, string path);
}
