/*
 * Reads, saves and removes the VoiceTechKim for an exam module; SaveAsync returns a VoiceTechKim.
 */
using Voice.Application.Contracts.Models;

namespace Voice.Application.Contracts.Services;

public interface IVoiceTechKimService
{
    Task<VoiceTechKim> GetAsync(int examModuleId);
    Task<VoiceTechKim> SaveAsync(VoiceTechKim techKim);
    Task RemoveAsync(int examModuleId);
}
