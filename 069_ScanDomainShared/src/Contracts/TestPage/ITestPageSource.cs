/*
 * Asynchronously supplies the test page as raw bytes.
 */
namespace Scan.Domain.Shared.Contracts.TestPage;

public interface ITestPageSource
{
    Task<byte[]> GetTestPage();
}
