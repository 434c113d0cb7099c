/*
 * Contract with a single method, GetPass, which returns a password as a string.
 */
namespace Shared.Ef.Services;

public interface IDbSettings
{
    string GetPass();
}
