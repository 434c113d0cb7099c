/*
 * Holds one finding of a key metadata check: a code and its message.
 */
namespace SymmetricKeys.Domain.Shared.Models;

public class SymmetricKeyCheckResultItem
{
    public int Code { get; set; }
    public string Message { get; set; }
}
