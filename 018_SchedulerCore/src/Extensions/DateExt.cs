/*
 * Converts text to a nullable date. It tries the year-first dotted pattern, then the day-first
 * dotted pattern with invariant culture, then general parsing; empty or unreadable text gives null
 * instead of throwing.
 */
using System;
using System.Globalization;

namespace Scheduler.Core.Extensions
{
    public static class DateExt
    {
        public static DateTime? ToDate(this string str)
        {

            if (string.IsNullOrEmpty(str)) return null;

            if (DateTime.TryParseExact(str, "yyyy.MM.dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }

            if (DateTime.TryParseExact(str, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }

            // This falls back to current-culture parsing, which can accept forms such as
            // 2020-02-29 that fail both exact patterns.
            if (DateTime.TryParse(str, out result))
            {
                return result;
            }

            return null;

        }
    }
}
