/*
 * Checks that ToDate reads both year-first and day-first dotted dates, and returns null for null,
 * empty or unparsable text.
 */
using Scheduler.Core.Extensions;

namespace Tests.Scheduler;

public class DateExtTests
{
    [Fact]
    public void ToDate_ReadsBothExamFormatsAndNeverThrows()
    {
        Assert.Equal(new DateTime(2020, 2, 29), "2020.02.29".ToDate());
        Assert.Equal(new DateTime(2020, 2, 29), "29.02.2020".ToDate());
        Assert.Null(((string)null).ToDate());
        Assert.Null("".ToDate());
        Assert.Null("not a date".ToDate());
    }
}
