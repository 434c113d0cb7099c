/*
 * Reads facts about the current machine: a ComputerInfo entity, the unique hash and its value, the
 * machine id, the UMI version and Linux system data, all asynchronously. SaveComputerInfoAsync
 * returns a string result. GetFreeSpace is the only synchronous member and returns a long.
 */
using Kim.Common.Infrastructure.Entities;
using Shared.Application.Contracts.Models;
using System.Threading.Tasks;

namespace Shared.Application.Contracts.Services
{
    public interface IComputerInfoService
    {
        Task<ComputerInfo> GetComputerInfoAsync();

        Task<string> GetComputerUniqueHashAsync();
        
        Task<string> GetMachineIdAsync();

        Task<string> SaveComputerInfoAsync();

        Task<string> GetUmiVersionAsync();
        
        Task<string> GetComputerUniqueHashValueAsync();

        Task<LinuxSystemData> GetSysDataAsync();

        long GetFreeSpace();
    }
}
