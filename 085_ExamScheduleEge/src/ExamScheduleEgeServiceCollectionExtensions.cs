/*
 * Registers the schedule reader, which reads embedded csv files, as one singleton that serves two
 * interfaces.
 */
using Microsoft.Extensions.DependencyInjection;
using Scheduler.Core.Async;

namespace ExamSchedule.Ege;

public static class ExamScheduleEgeServiceCollectionExtensions
{
    public static void ConfigureExamScheduleEge(this IServiceCollection services)
    {
        services.AddSingleton<ScheduleManager>();
        // Both interfaces forward to the registered ScheduleManager instead of mapping to the
        // type, so they resolve to the same instance.
        services.AddSingleton<IScheduleManager>(sp => sp.GetRequiredService<ScheduleManager>());
        services.AddSingleton<ISubjectSource>(sp => sp.GetRequiredService<ScheduleManager>());
    }
}
