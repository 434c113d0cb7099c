/*
 * Windows hashing returns a string plus its source data through an out parameter, while Linux
 * hashing returns a ComputerUniqueHash.
 */
using Shared.Application.Contracts.Models;

namespace Shared.Application.Contracts.Services;

public interface IUniqueHashManager
{
    string GetWindowsHash(out WindowsSystemData data);

    ComputerUniqueHash GetLinuxHash();
    
    LinuxSystemData GetLinuxSystemData();
}
