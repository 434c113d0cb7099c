/*
 * Contract for an asynchronous backup, selected by a region code and a station code.
 */
using System.Threading.Tasks;

namespace Shared.Ef.Services
{
    public interface IDbBackup
    {
        Task BackupAsync(int regionCode, int stationCode);
    }
}
