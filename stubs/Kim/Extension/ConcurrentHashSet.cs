// Replaces part of the outside Kim library: a thread-safe set.
using System.Collections.Concurrent;

namespace Kim.Extension;

public class ConcurrentHashSet<T>
{
    private readonly ConcurrentDictionary<T, byte> _items = new();

    public bool Add(T item) => _items.TryAdd(item, 0);
    public bool Contains(T item) => _items.ContainsKey(item);
}
