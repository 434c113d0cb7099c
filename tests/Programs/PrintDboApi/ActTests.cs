/*
 * Starts PrintDboApi with a saved station and asks it to save the station act into an export
 * folder. It then deserializes the single ACT_DBO2 file written there and checks that its region,
 * station and computer hash match the saved station.
 */
extern alias PrintDboApi;
using Kim.ProtocolEntities.Acts;
using Kim.Serializer.Serializer;
using Tests.ExamManagement;

namespace Tests.Programs.PrintDboApi;

/// <summary>PrintDboApi's act of the station, saved into the export folder.</summary>
public class ActTests
{
    [Fact]
    public async Task Act_IsSavedForTheStation()
    {
        using var host = new ProgramHost<PrintDboApi::Program>();
        await host.Exam.SaveStationAsync();
        var dir = Path.Combine(host.Exam.Dir, "export");

        (await host.Client.PostAsync($"/api/PrintDboReports/saveAct?path={Uri.EscapeDataString(dir)}", null)).EnsureSuccessStatusCode();

        // Assert.Single fails if the act is missing or was written more than once.
        var file = Assert.Single(Directory.GetFiles(dir, "ACT_DBO2_*.dat", SearchOption.AllDirectories));
        await using var fs = File.OpenRead(file);
        var act = await host.Exam.Get<IBSerializer>().DeserializeAsync<ActStationClientReport>(fs);
        Assert.Equal((ExamStation.Region, ExamStation.Station, ExamStation.ComputerHash), (act.RegionCode, act.StationCode, act.ComputerUniqueHash));
    }
}
