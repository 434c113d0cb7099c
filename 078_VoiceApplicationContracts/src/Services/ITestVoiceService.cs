/*
 * Supplies a single test voice file as the shared File model.
 */
using File = Shared.Application.Contracts.Models.File;

namespace Voice.Application.Contracts.Services;

public interface ITestVoiceService
{
    Task<File> GetAsync();
}
