/*
 * Strips hyphens and line feeds from a hash string, so ab-cd followed by a newline becomes abcd.
 * Null or empty input comes back unchanged.
 */
namespace Shared.Application.Utils;

public static class ComputerUniqueHashExtensions
{
    public static string NormalizeComputerUniqueHas(this string computerUniqueHash)
    {
        if (string.IsNullOrEmpty(computerUniqueHash))
        {
            return computerUniqueHash;
        }
        return computerUniqueHash.Replace("-", string.Empty).Replace("\n", string.Empty);
    }
}
