/*
 * Wraps a single path string, which GetTestPagePathAsync returns for the test page.
 */
namespace Scan.Application.Contracts.Models;

public class FileInfo
{
    public string Path { get; set; }
}
