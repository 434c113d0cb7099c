/*
 * Contract for asynchronously obtaining a resource as a raw byte array.
 */
namespace Shared.Domain.Contracts;

public interface IBinaryResource
{
    Task<byte[]> GetResourceAsync();
}
