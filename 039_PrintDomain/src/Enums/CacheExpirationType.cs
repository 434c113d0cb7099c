// ReSharper disable once CheckNamespace

namespace Print.Domain.Enums;

public enum CacheExpirationType
{
    /// <summary>
    /// Being 0, Short is the value of any uninitialised CacheExpirationType.
    /// </summary>
    Short = 0,
    FullRuntime
}
