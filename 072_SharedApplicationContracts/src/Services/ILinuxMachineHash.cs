/*
 * Produces a Linux machine hash string asynchronously.
 */
using System.Threading.Tasks;

namespace Shared.Application.Contracts.Services
{
    public interface ILinuxMachineHash
    {
        Task<string> GetHash();
    }
}
