/*
 * Implements ICspMessage as a sink that discards every message, level and container hash.
 */
using Kim.Crypto.Interfaces;

namespace Crypto.Application.Services;

internal class CspMessage : ICspMessage
{
    public void Message(string message, CheckCspMessageLevel icon, int containerHash)
    {

    }
}
