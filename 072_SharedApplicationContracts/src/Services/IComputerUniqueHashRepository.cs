/*
 * Supplies the computer unique hash as a string, asynchronously.
 */
using System.Threading.Tasks;

namespace Shared.Application.Contracts.Services;

public interface IComputerUniqueHashRepository
{
    Task<string> GetComputerUniqueHashAsync();
}
