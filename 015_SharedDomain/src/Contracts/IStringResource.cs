/*
 * Contract for asynchronously obtaining a resource as a string.
 */
namespace Shared.Domain.Contracts;

public interface IStringResource
{
    Task<string> GetResourceAsync();
}
