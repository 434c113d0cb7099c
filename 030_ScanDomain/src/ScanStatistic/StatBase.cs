/*
 * Shared base for scan statistics: subclasses override GetPredicate, and Filter and Count apply it
 * to a sequence of IFilterable items. Helpers test the auditorium code held in StatParams.
 */
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.ScanStatistic;

public abstract class StatBase : IStat<IFilterable>
{
    public StatParams StatParams { get; }

    protected StatBase(StatParams statParams)
    {
        StatParams = statParams;
    }

    protected Func<IFilterable, bool> EmptyPredicate => _ => false;

    protected IEnumerable<IFilterable> Empty => new List<IFilterable>();

    /// <summary>
    /// The predicate is built on each call and Where is deferred, so items are only tested when the
    /// result is enumerated.
    /// </summary>
    public virtual IEnumerable<IFilterable> Filter(IEnumerable<IFilterable> items)
    {
        var predicate = GetPredicate();
        return items.Where(predicate);
    }

    public virtual int Count(IEnumerable<IFilterable> items)
    {
        // Enumerates the filtered sequence fully, running the predicate over every item.
        return Filter(items).Count();
    }

    protected virtual Func<IFilterable, bool> GetPredicate()
    {
        return _ => true;
    }

    protected bool IsStaff()
    {
        return StatParams.AuditoriumCode == (int)AuditoriumCodes.Staff;
    }

    protected bool IsTest()
    {
        return StatParams.AuditoriumCode == (int)AuditoriumCodes.Test;
    }

    protected static void ThrowIfNull<T>(T arg)
    {
        if (arg == null)
            throw new ArgumentNullException(nameof(arg));
    }
}
