/*
 * Asynchronous source of a TestOggFile and of a separate integer value.
 */
using Audio.Domain.Shared.Entities;

namespace Audio.Domain.Shared.Services
{
    public interface ITestOggSource
    {
        Task<TestOggFile> GetOgg();
        Task<int> GetOggInfo();
    }
}
