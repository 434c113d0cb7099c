/*
 * Uploads print journal files for an exam module, returning a list of upload results, and lists
 * that module's print journals.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;
public interface IUploadPrintJournalsService
{
    public Task<List<PrintJournalUploadResult>> UploadAsync(int examModuleId, List<string> filePaths);

    public Task<List<PrintJournal>> GetPrintJournalsAsync(int examModuleId);
}
