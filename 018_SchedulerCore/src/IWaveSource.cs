/*
 * Declares the blocking source that returns all waves as one list.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;

namespace Scheduler.Core
{
    public interface IWaveSource
    {
        List<Wave> GetWaves();
    }
}
