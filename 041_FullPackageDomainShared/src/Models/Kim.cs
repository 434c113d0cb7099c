/*
 * Pairs a file name with its raw contents as a byte array.
 */
namespace FullPackage.Domain.Shared.Models;

public class Kim
{
    public string FileName { get; set; }
    public byte[] Data { get; set; }
}
