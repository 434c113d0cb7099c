/*
 * Declares the blocking source that returns all regions as one list.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;

namespace Scheduler.Core
{
    public interface IRegionSource
    {
        List<Region> GetRegions();
    }
}
