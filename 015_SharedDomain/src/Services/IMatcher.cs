/*
 * Contravariant contract for testing whether two T values match, plus normalizing an input string.
 */
namespace Shared.Domain.Services;

public interface IMatcher<in T>
{
    bool IsMatch(T source, T target);
    string NormalizeString(string input);
}
