/*
 * Turns one log message string into a LogItemExamRecord.
 */
using Voice.Domain.Shared.Models;

namespace Voice.Domain.Shared.Services;

public interface IVoiceApiLogItemParser
{
    LogItemExamRecord Parse(string logMsg);
}
