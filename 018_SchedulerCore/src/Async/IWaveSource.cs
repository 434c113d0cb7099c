/*
 * Declares the asynchronous source that returns all waves as one list.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Scheduler.Core.Async
{
    public interface IWaveSource
    {
        Task<List<Wave>> GetWavesAsync();
    }
}
