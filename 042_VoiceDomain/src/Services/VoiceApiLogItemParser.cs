/*
 * Turns log messages of the exact Record(...) form into LogItemExamRecord, and returns null for
 * any other text.
 */
using System;
using System.Text.RegularExpressions;
using Kim.Common.Infrastructure;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Services;

namespace Voice.Domain.Services;

/// <summary>
/// Parses a log entry to <see cref="LogItemExamRecord" />.
/// </summary>
internal class VoiceApiLogItemParser : IVoiceApiLogItemParser
{
    /// <summary>
    /// Example: "Record('12', '3', True, 5, 00:01:30)" yields KimNumber "12", Variant 3, TaskNumber
    /// 5 and Duration 90 seconds, while the True/False flag is matched but discarded.
    /// </summary>
    private const string pattern =
        @"^Record\('(?<kimNumber>\d+)', '(?<variant>\d+)', (?:False|True), (?<taskNumber>\d+), (?<duration>\d{2}:\d{2}:\d{2})\)$";

    /// <inheritdoc />
    public LogItemExamRecord? Parse(string logMsg)
    {
        var m = Regex.Match(logMsg, pattern);
        return !m.Success
            ? null
            : new LogItemExamRecord
            {
                KimNumber = m.Groups["kimNumber"].Value,
                Variant = int.Parse(m.Groups["variant"].Value),
                TaskNumber = int.Parse(m.Groups["taskNumber"].Value),
                Duration = TimeSpan.Parse(m.Groups["duration"].Value)
            };
    }
}
