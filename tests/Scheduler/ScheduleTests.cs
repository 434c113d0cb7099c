/*
 * Builds the EGE exam schedule from its service registration and checks that the subjects, waves
 * and exams it loads agree with one another. A second class feeds single semicolon-separated lines
 * to the Subject, Exam and Wave constructors to pin down their parsing and its failure cases.
 */
using ExamSchedule.Ege;
using Microsoft.Extensions.DependencyInjection;
using Scheduler.Core.Async;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;

namespace Tests.Scheduler;

public class ScheduleTests
{
    [Fact]
    public async Task Schedule_ReadsItsDataFiles_AndEveryExamNamesAKnownSubjectAndWave()
    {
        var services = new ServiceCollection();
        services.ConfigureExamScheduleEge();
        var sp = services.BuildServiceProvider();
        var schedule = sp.GetRequiredService<IScheduleManager>();

        var subjects = await schedule.GetSubjectsAsync();
        var waves = await schedule.GetWavesAsync();
        var exams = await schedule.GetExamsAsync();

        // Assert.Equal compares the two lists element by element, so the manager must return the
        // registered subject source's subjects in the same order.
        Assert.Equal(subjects, await sp.GetRequiredService<ISubjectSource>().GetSubjectsAsync());
        Assert.Contains(await schedule.GetRegionsAsync(), r => r.RegionCode == 77 && r.RegionName == "Москва");
        Assert.All(exams, e =>
        {
            // A null ExamDate is what an unparseable date field yields, as the last assertion of
            // the next class shows.
            Assert.NotNull(e.ExamDate);
            Assert.Contains(subjects, s => s.SubjectCode == e.SubjectCode);
            Assert.Contains(waves, w => w.WaveCode == e.WaveCode);
        });
        // the codes and kinds that the print and audio code look for
        Assert.Equal(BlankSetType.Kege, subjects.Single(s => s.SubjectType == SubjectType.KEGE).BlankSetType);
        // Assert.All passes on an empty sequence, so this holds even when no subject is of the
        // Voice type.
        Assert.All(subjects.Where(s => s.SubjectType == SubjectType.Voice), s => Assert.Equal(BlankSetType.Voice, s.BlankSetType));
        // The Single calls throw unless exactly one subject matches, so a duplicate fails here as
        // surely as a missing one.
        Assert.Contains(subjects, s => s.SubjectCode == 14);
        Assert.Equal(SubjectType.Audio, subjects.Single(s => s.SubjectCode == 9).SubjectType);
    }
}

public class ScheduleEntityTests
{
    [Fact]
    public void CsvLines_ParseCaseInsensitively_AndABadLineThrowsArgumentException()
    {
        // The fields are code, name, subject type and blank set type; the lowercase kege shows
        // that the enum fields are matched without regard to case.
        var subject = new Subject("25;Информатика;kege;KEGE");
        Assert.Equal((SubjectType.KEGE, BlankSetType.Kege), (subject.SubjectType, subject.BlankSetType));
        Assert.Equal("25 - Информатика", subject.ToString());

        Assert.Throws<ArgumentException>(() => new Subject("25;Информатика;Unknown;Kege"));
        Assert.Throws<ArgumentException>(() => new Exam("2027.06.01;x;2"));
        Assert.Throws<ArgumentException>(() => new Wave("2"));
        // A bad enum or number field throws, but a bad date does not throw and leaves ExamDate
        // null.
        Assert.Null(new Exam("not a date;1;2").ExamDate);
    }
}
