/*
 * Keys package data by exam module id: LoadKimToMemory must run before ReadKim, and
 * ClearKimFromMemory removes it again.
 */
using Audio.Domain.Shared.Models;
using FullPackage.Domain.Shared.Models;


namespace Audio.Domain.Shared.Services
{
    public interface IKimReader
    {
        OggFile ReadKim(int examModuleId);

        void LoadKimToMemory(FullPackage.Domain.Shared.Models.Kim kim, int systemIdentity, int examModuleId);

        void ClearKimFromMemory(int examModuleId);
    }
}
