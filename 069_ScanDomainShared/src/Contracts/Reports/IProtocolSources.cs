/*
 * Four empty interfaces over IStringResource, one per protocol, so each protocol's string source
 * resolves by type alone.
 */
using Shared.Domain.Contracts;

namespace Scan.Domain.Shared.Contracts.Reports;

public interface IProtocol0102Source : IStringResource
{
}

public interface IProtocol15Source : IStringResource
{
}

public interface IProtocol15StaffSource : IStringResource
{
}

public interface IProtocol1501Source : IStringResource
{
}
