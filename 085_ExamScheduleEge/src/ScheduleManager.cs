using Scheduler.Core.Async;
using Scheduler.Core.Entities;

namespace ExamSchedule.Ege;

/// <summary>
/// The schedule of this exam version: csv files embedded under Resources, one record a line in the
/// entities' own csv form (subject: code;name;type;blank set, exam: date;subject;wave, region and
/// wave: code;name).
/// </summary>
public class ScheduleManager : IScheduleManager, ISubjectSource
{
    public Task<List<Exam>> GetExamsAsync() => ReadAsync("exams.csv", l => new Exam(l));

    public Task<List<Region>> GetRegionsAsync() => ReadAsync("regions.csv", l => new Region(l));

    public Task<List<Wave>> GetWavesAsync() => ReadAsync("waves.csv", l => new Wave(l));

    public Task<List<Subject>> GetSubjectsAsync() => ReadAsync("subjects.csv", l => new Subject(l));

    private static async Task<List<T>> ReadAsync<T>(string name, Func<string, T> parse)
    {
        await using var stream = typeof(ScheduleManager).Assembly.GetManifestResourceStream("ExamSchedule.Ege.Resources." + name);
        using var reader = new StreamReader(stream);
        var lines = (await reader.ReadToEndAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return lines.Select(parse).ToList();
    }
}
