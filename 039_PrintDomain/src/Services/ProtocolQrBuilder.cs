/*
 * Provides an IProtocolQrBuilder whose Build ignores the form code and always returns an empty
 * string.
 */
using Print.Domain.Shared.Services;
using Print.Domain.Shared.Models;
using Microsoft.Extensions.Logging;
using Scheduler.Core;

namespace Print.Domain.Services;

public class ProtocolQrBuilder : IProtocolQrBuilder
{
    public string Build(string formCode)
    {
        return string.Empty;
    }
}
