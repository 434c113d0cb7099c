/*
 * Builds an exam station with the voice application and the EGE voice domain registered, asks its
 * instruction service for theme 9 cast to InstructionTheme, and expects an
 * ArgumentOutOfRangeException.
 */
using Tests.ExamManagement;
using Voice.Application;
using Voice.Application.Contracts.Services;
using Voice.Domain.Ege;
using InstructionTheme = Voice.Domain.Shared.Enums.InstructionTheme;

namespace Tests.Voice;

/// <summary>The voice rules that VoiceApi's routes don't reach (tests/Programs/VoiceApi runs its jobs).</summary>
public class VoiceInstructionTests
{
    [Fact]
    public async Task Instruction_OfAnUnknownThemeIsRefused()
    {
        using var station = new ExamStation((s, _) => { s.ConfigureVoiceApplication(); s.ConfigureVoiceDomainEge(); });
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() =>
            station.Get<IInstructionService>().GetInstructionAsync(VoiceStation.Subject, false, (InstructionTheme)9));
    }
}
