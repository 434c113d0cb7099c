/*
 * Loads the test page PDF embedded in this assembly as a byte array, or returns null when the
 * resource is not there.
 */
using System.Reflection;
using System.Threading.Tasks;
using Scan.Domain.Shared.Contracts.TestPage;

namespace Scan.Domain.Services.TestPage;

internal class TestPageSource : ITestPageSource
{
    public async Task<byte[]?> GetTestPage()
    {
        var assembly = Assembly.GetExecutingAssembly();
        await using var stream = assembly.GetManifestResourceStream("Scan.Domain.Resources.test_page.pdf");
        if (stream == null)
        {
            return null;
        }
        
        var imageData = new byte[stream.Length];
        await stream.ReadAsync(imageData, 0, (int)stream.Length);
        return imageData;
    }
}
