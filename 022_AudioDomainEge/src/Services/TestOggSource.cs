/*
 * Supplies a test OGG file read from this assembly's embedded resources and tagged with subject
 * code 9.
 */
using Audio.Domain.Shared.Entities;
using Audio.Domain.Shared.Services;
using Kim.Extension;

namespace Audio.Domain.Ege.Services;

internal class TestOggSource : ITestOggSource
{
    public async Task<TestOggFile> GetOgg() =>
        new()
        {
            FileDownloadName = "test_audio_Ege.ogg",
            File = await EmbadedResuorces.GetAsync("test_audio_Ege.ogg", GetType().Assembly),
            SubjectCode = 9
        };

    /// <summary>
    /// Completes at once with the same subject code 9 that GetOgg sets.
    /// </summary>
    public async Task<int> GetOggInfo()
        => 9;
}
