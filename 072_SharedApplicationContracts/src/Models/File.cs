/*
 * A named block of raw bytes; its name matches System.IO.File, so code importing both namespaces
 * must qualify one.
 */
namespace Shared.Application.Contracts.Models;

public class File
{
    public string Name { get; set; }

    public byte[] Data { get; set; }
}
