using Tests.ExamManagement;

namespace Tests.Programs.ScanApi;

/// <summary>ScanApi's activation code check: the exam and station code of the room.</summary>
public class ActivationCodeTests
{
    [Fact]
    public async Task Verify_AcceptsTheRoomsCodeOnly()
    {
        var (host, module, room) = await ScanProcessTests.StartAsync();
        using var _ = host;
        // exam date and subject, against room 0101 (its code padded with 7) and station 1234
        var code = (int.Parse($"{ExamStation.ExamDate:yyMMdd}01") ^ 71011234).ToString();
        Task<string> Verify(string value) => host.Client.GetStringAsync($"/api/ActivationCode/verify?examModuleId={module}&scanAuditoriumExamId={room}&activationCode={value}");

        Assert.Equal("true", await Verify(code));
        Assert.Equal("false", await Verify("1" + code));
    }
}
