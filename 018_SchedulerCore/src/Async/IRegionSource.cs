/*
 * Declares the asynchronous source that returns all regions as one list.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Scheduler.Core.Async
{
    public interface IRegionSource
    {
        Task<List<Region>> GetRegionsAsync();
    }
}
