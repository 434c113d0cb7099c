/*
 * Three empty interfaces over IStringResource, one per protocol string source, distinguished by
 * type alone.
 */
using Shared.Domain.Contracts;

namespace Voice.Domain.Shared.Reports;

public interface IProtocol0103Source : IStringResource
{
}

public interface IProtocolEndExamSource : IStringResource
{
}

public interface IProtocolEndExamUnusedSource : IStringResource
{
}
