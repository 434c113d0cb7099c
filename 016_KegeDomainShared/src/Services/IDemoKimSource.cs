/*
 * Supplies a demo variant: its files by name, its variant metadata and its set information.
 */
using Kege.Domain.Shared.Models.Kim;

namespace Kege.Domain.Shared.Services;

public interface IDemoKimSource
{
    Task<byte[]> GetFileAsync(string fileName);
    Task<KimStructure> GetKimMetadata();
    Task<SetStructure> GetKimInfo();
}
