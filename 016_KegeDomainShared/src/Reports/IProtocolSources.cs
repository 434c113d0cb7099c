/*
 * Declares five interfaces that add nothing to IStringResource; as distinct types they let each
 * protocol text be requested and registered on its own.
 */
using Shared.Domain.Contracts;

namespace Kege.Domain.Shared.Reports;

public interface IProtocol0103Source : IStringResource
{
}

public interface IProtocol0103AttachmentSource : IStringResource
{
}

public interface IProtocolK01Source : IStringResource
{
}

public interface IProtocolKSource : IStringResource
{
}

public interface IProtocolAnswersSource : IStringResource
{
}
