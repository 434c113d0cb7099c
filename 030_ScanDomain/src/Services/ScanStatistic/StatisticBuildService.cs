/*
 * Builds the scan statistics for one auditorium: it picks the builder for the auditorium code,
 * gets the blank, work and warning stat types that builder expects, and fills each with the
 * scanned item of that type or a zero-count placeholder. The total scan count and the required
 * form types are added, and for every auditorium except the staff one the blank stats get expected
 * totals from the auditorium's own counts. Merge runs after GetStats, so it writes into the items
 * GetStats returned.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Entities;

namespace Scan.Domain.Services.ScanStatistic;

public class StatisticBuildService: IStatisticBuildService
{
    private readonly IBlankConfiguration _blankConfiguration;
    private readonly IStaffStatsBuilder _staffStatsBuilder;
    private readonly ITestStatsBuilder _testStatsBuilder;
    private readonly IAuditoriumStatsBuilder _auditoriumStatsBuilder;
    private readonly IMapper _mapper;

    public StatisticBuildService(
        IBlankConfiguration blankConfiguration,
        IStaffStatsBuilder staffStatsBuilder,
        ITestStatsBuilder testStatsBuilder,
        IAuditoriumStatsBuilder auditoriumStatsBuilder,
        IMapper mapper)
    {
        _blankConfiguration = blankConfiguration;
        _staffStatsBuilder = staffStatsBuilder;
        _testStatsBuilder = testStatsBuilder;
        _auditoriumStatsBuilder = auditoriumStatsBuilder;
        _mapper = mapper;
    }

    public ScanStatList Build(ModuleType moduleType, Subject subject,
        ScanAuditorium scanAud)
    {
        // The staff auditorium skips Merge below, so its blank items keep whatever TotalCount they
        // already had.
        var isStaff = scanAud.AuditoriumCode == (int)AuditoriumCodes.Staff;
        var statsBuilder = GetStatsBuilder(scanAud.AuditoriumCode);
        // The same allowed blank types feed both the blank stats and the warning stats.
        var blankType = _blankConfiguration.GetAllowedBlankTypes(subject);

        var scanStatList = new ScanStatList
        {
            AuditoriumCode = scanAud.AuditoriumCode,
            TotalScanCount = GetTotal(scanAud.StatItems),
            Blanks = GetStats(statsBuilder.GetBlankStats(moduleType, blankType, subject), scanAud.StatItems).ToList(),
            Works = GetStats(statsBuilder.GetWorkStats(moduleType, subject), scanAud.StatItems).ToList(),
            Warnings = GetStats(statsBuilder.GetWarningStats(moduleType, subject, blankType), scanAud.StatItems).ToList(),
            RequiredForms = GetRequiredForms(moduleType, scanAud, subject)
        };

        if (!isStaff)
        {
            Merge(scanStatList.Blanks, scanAud);
        }

        return scanStatList;
    }

    /// <summary>
    /// ScanInAuditory is true only for the Auditorium module type, so every other module asks for
    /// the required forms of scanning outside the auditorium.
    /// </summary>
    private List<ScanStats> GetRequiredForms(ModuleType moduleType, ScanAuditorium scanAud, Subject subject)
    {
        var requiredFormTypes = _blankConfiguration
            .GetRequiredFormTypes(
                new StatParams
                {
                    ScanInAuditory = moduleType == ModuleType.Auditorium,
                    AuditoriumCode = scanAud.AuditoriumCode,
                    Subject = subject
                });

        // Mapping to nullable stats lets form types with no ScanStats counterpart come back as
        // null, and OfType then drops them.
        var required = _mapper.Map<List<ScanStats?>>(requiredFormTypes);

        return required.OfType<ScanStats>().ToList();
    }

    private IStatsBuilder GetStatsBuilder(int auditoriumCode)
    {
        return auditoriumCode switch
        {
            (int)AuditoriumCodes.Staff => _staffStatsBuilder,
            (int)AuditoriumCodes.Test => _testStatsBuilder,
            _ => _auditoriumStatsBuilder
        };
    }

    /// <summary>
    /// Sets the expected TotalCount of each known blank type from the auditorium's counts, with a
    /// missing count taken as 0. Blank types not listed here are left unchanged. BlankA2 is the sum
    /// of both sheets and the additional ones: A2Sh1 = 3, A2Sh2 = null and Additional = 1 give 3 +
    /// 0 + 1 = 4.
    /// </summary>
    private void Merge(List<StatItem> blankStatsItems, ScanAuditorium scanAud)
    {
        blankStatsItems.ForEach(i =>
        {
            if(i.StatType == ScanStats.BlankRegistered)
                i.TotalCount = scanAud.Reg ?? 0;

            if (i.StatType == ScanStats.BlankA1)
                i.TotalCount = scanAud.A1 ?? 0;

            if (i.StatType == ScanStats.BlankA2)
                i.TotalCount = (scanAud.A2Sh1 ?? 0) + (scanAud.A2Sh2 ?? 0) + (scanAud.Additional ?? 0);

            if (i.StatType == ScanStats.BlankA2Sh1)
                i.TotalCount = scanAud.A2Sh1 ?? 0;

            if (i.StatType == ScanStats.BlankA2Sh2)
                i.TotalCount = scanAud.A2Sh2 ?? 0;
            
            if (i.StatType == ScanStats.BlankA2Additional)
                i.TotalCount = scanAud.Additional ?? 0;
        });
    }
    
    /// <summary>
    /// Yields one item per requested stat type, in the requested order. An existing item is
    /// returned as the same instance from items, which is why Merge's changes also show in the
    /// auditorium's StatItems. A type with no scanned item gets a new item with ActualCount 0. If
    /// items has duplicates of a type, only the first is used.
    /// </summary>
    private IEnumerable<StatItem> GetStats(List<ScanStats> stats, List<StatItem> items)
    {
        foreach (var stat in stats)
        {
            var statItem = items.FirstOrDefault(s => s.StatType == stat);
            statItem ??= new StatItem
            {
                StatType = stat,
                ActualCount = 0
            };
            yield return statItem;
        }
    }

    private int GetTotal(List<StatItem> items)
    {
        // Returns 0 when there is no Total item.
        return items.FirstOrDefault(i => i.StatType == ScanStats.Total)?.ActualCount ?? 0;
    }
}
