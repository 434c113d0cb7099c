/*
 * Saves bytes under a full name and returns a string result.
 */
namespace Shared.Application.Contracts.Services;

public interface IFileSaver
{
    string Save(string fullName, byte[] data);
}
