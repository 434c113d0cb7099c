extern alias PrintDboApi;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Tests.Programs;

public class PrintDboApiTests
{
    [Fact]
    public async Task PrintDboApi_StartsAndDescribesItsRoutes()
    {
        await using var factory = new WebApplicationFactory<PrintDboApi::Program>();
        var client = factory.CreateClient();

        var json = await client.GetStringAsync("/swagger/v1/swagger.json");

        Assert.Contains("/api/PrintDboKey/get", json);
        Assert.Contains("/api/PrintDbo", json);
    }
}
