/*
 * Holds a machine hash string alongside its Mask and Value text, as
 * IUniqueHashManager.GetLinuxHash returns it.
 */
namespace Shared.Application.Contracts.Models;

public class ComputerUniqueHash
{
    public string Hash { get; set; }

    public string Mask { get; set; }

    public string Value { get; set; }
}
