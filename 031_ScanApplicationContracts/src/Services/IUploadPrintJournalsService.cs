/*
 * Contract for uploading print journal file paths for an exam module and listing the stored
 * journals.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IUploadPrintJournalsService
{
    Task<List<PrintJournalUploadResult>> UploadAsync (int examModuleId, List<string> filePaths);

    Task<List<PrintJournal>> GetPrintJournalsAsync(int examModuleId);
}
