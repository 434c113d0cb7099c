/*
 * Lists background melody file names and fetches one melody by file name; File here is the shared
 * File model, not System.IO.File.
 */
using File = Shared.Application.Contracts.Models.File;

namespace Voice.Application.Contracts.Services;

public interface IBackgroundMelodyService
{
    List<string> GetBackgroundMelodyListAsync();

    Task<File> GetBackgroundMelodyAsync(string fileName);
}
