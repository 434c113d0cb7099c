/*
 * Wraps a single path string. Its name matches System.IO.FileInfo, so code that imports both
 * namespaces must qualify one of them.
 */
namespace Scan.Application.Contracts.Models;

public class FileInfo
{
    public string Path { get; set; }
}
