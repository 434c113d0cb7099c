/*
 * Three marker interfaces, each an IStringResource, one per protocol.
 */
using Shared.Domain.Contracts;

namespace Print.Domain.Shared.Reports;

public interface IProtocol0101Source : IStringResource { }
public interface IProtocol23Source : IStringResource { }
public interface IProtocol2301Source : IStringResource { }
