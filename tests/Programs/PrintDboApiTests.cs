extern alias PrintDboApi;

namespace Tests.Programs;

public class PrintDboApiTests
{
    [Fact]
    public async Task PrintDboApi_StartsAndDescribesItsRoutes()
    {
        using var host = new ProgramHost<PrintDboApi::Program>();

        var json = await host.Client.GetStringAsync("/swagger/v1/swagger.json");
        Assert.Contains("/api/PrintDboKey/get", json);

        await host.Exam.SaveStationAsync();
        var key = await host.Client.GetAsync("/api/PrintDboKey/get");
        Assert.True(key.IsSuccessStatusCode, await key.Content.ReadAsStringAsync());
    }
}
