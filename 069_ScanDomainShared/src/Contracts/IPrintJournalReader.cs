/*
 * Asynchronously builds a PrintJournal from a file's name and raw bytes.
 */
using Scan.Domain.Shared.Entities;

namespace Scan.Domain.Shared.Contracts
{
    public interface IPrintJournalReader
    {
        Task<PrintJournal> ReadAsync(string fileName, byte[] fileData);
    }
}
