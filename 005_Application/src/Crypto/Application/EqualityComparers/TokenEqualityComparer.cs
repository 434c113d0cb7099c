/*
 * Treats two tokens as equal when they share a runtime type and their container names match,
 * ignoring case under the invariant culture. GetTokens uses this to drop duplicate containers.
 */
using Crypto.Application.Contracts.Models;

namespace Crypto.Application.EqualityComparers;

internal class TokenEqualityComparer : IEqualityComparer<Token>
{
    public bool Equals(Token x, Token y)
    {
        if (ReferenceEquals(x, y)) return true;
        if (ReferenceEquals(x, null)) return false;
        if (ReferenceEquals(y, null)) return false;
        if (x.GetType() != y.GetType()) return false;
        return string.Equals(x.Container, y.Container, StringComparison.InvariantCultureIgnoreCase);
    }

    public int GetHashCode(Token obj)
    {
        // A null container hashes to 0, and two null containers compare equal through
        // string.Equals, so the hash stays consistent with Equals.
        return obj.Container is null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.Container);
    }
}
