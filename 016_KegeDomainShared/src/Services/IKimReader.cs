/*
 * Loads variant packages into memory and reads them back, with every call scoped by examModuleId.
 * ReadKim looks a variant up by its KIM number, and FindKim looks one up by registration number.
 */
using FullPackage.Domain.Shared.Models;
using Kege.Application.Contracts.Models;
using Kege.Domain.Shared.Models.Kim;

namespace Kege.Domain.Shared.Services;

public interface IKimReader
{
    void LoadKimsToMemory(IEnumerable<KimPackage> kimPackages, int systemIdentity, int examModuleId);
    void ClearKimsFromMemory(int examModuleId);
    bool IsKimLoaded(int examModuleId);
    KimStructure ReadKim(int examModuleId, string kimNumber);
    KegeKimInfo FindKim(int examModuleId, string regNumber);
}
