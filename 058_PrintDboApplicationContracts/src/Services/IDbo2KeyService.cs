/*
 * Async operations to get the current key, upload one by file name, and clean.
 */
using System.Threading.Tasks;
using PrintDbo.Application.Contracts.Models;

namespace PrintDbo.Application.Contracts.Services;

public interface IDbo2KeyService
{
    Task<Dbo2Key> GetKeyAsync();

    Task<UploadKeyResult> UploadAsync(string fileName);

    Task CleanAsync();
}
