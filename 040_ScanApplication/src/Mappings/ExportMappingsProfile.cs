/*
 * Configures AutoMapper maps that turn scan export sources into report and export models.
 * Auditorium records and their logs are copied field by field, with nullable counters flattened to
 * zero and some source counters renamed into expected-count properties. Lists of statistic items
 * are searched by statistic type to fill actual counts on auditorium and blank-audit models, and a
 * missing type gives zero. Auditorium numbers become four-digit text codes, except the staff code,
 * which gets a fixed label.
 */
namespace Scan.Application.Mappings
{
    using System.Collections.Generic;
    using System.Linq;
    using Scan.Application.Contracts.Models;
    using Scan.Domain.Shared.Enums;
    using Scan.Domain.Shared.Models.Export;
    using Scan.Domain.Shared.Models.Reports;
    using Scan.Domain.Shared.Models.ScanStatistic;

    using ExportStation = ExamManagement.Application.Contracts.Models.Station;
    using ExportExamModule = ExamManagement.Application.Contracts.Models.ExamModule;
    using ExportScanAuditorium = Scan.Application.Contracts.Models.ScanAuditorium;
    using ExportScanAuditoriumLog = Scan.Application.Contracts.Models.ScanAuditoriumLog;

    using BlankScanAuditorium = Kim.ProtocolEntities.Items.ScanAuditoriumInfo;
    using ExamInfo = Scan.Domain.Shared.Models.Export.ExamInfo;
    using StatItem = Scan.Domain.Shared.Models.ScanStatistic.StatItem;

    /// <summary>
    /// The maps in this internal profile take effect only once the profile is added to an
    /// AutoMapper configuration.
    /// </summary>
    internal class ExportMappingsProfile : AutoMapper.Profile
    {
        public ExportMappingsProfile()
        {
            // Both exam sources rely only on AutoMapper's name matching, so a property reaches
            // ExamInfo only when names and compatible types agree. Renaming either side leaves
            // that destination value at its default without any error at map time.
            this.CreateMap<ExportStation, ExamInfo>();
            this.CreateMap<ExportExamModule, ExamInfo>();

            // Every nullable counter is flattened with GetValueOrDefault(0), so a missing value
            // becomes 0 rather than null. Reg, A1, A2Sh1, A2Sh2 and Additional go to the
            // Expected-prefixed properties, which keeps planned counts apart from the actual
            // counts set by the List<StatItem> map below. Members not listed here use name
            // matching.
            this.CreateMap<ExportScanAuditorium, Auditorium>()
                .ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.Code))
                .ForMember(d => d.ParticipantCount, o => o.MapFrom(s => s.ParticipantCount.GetValueOrDefault(0)))
                .ForMember(d => d.KimCount, o => o.MapFrom(s => s.KimCount.GetValueOrDefault(0)))
                .ForMember(d => d.RejectKimCount, o => o.MapFrom(s => s.RejectKimCount.GetValueOrDefault(0)))
                .ForMember(d => d.DraftCount, o => o.MapFrom(s => s.DraftCount.GetValueOrDefault(0)))
                .ForMember(d => d.SavedWorkCount, o => o.MapFrom(s => s.SavedWorkCount.GetValueOrDefault(0)))
                .ForMember(d => d.BrailleKimCount, o => o.MapFrom(s => s.BrailleKimCount.GetValueOrDefault(0)))
                .ForMember(d => d.Absence, o => o.MapFrom(s => s.Absence.GetValueOrDefault(0)))
                .ForMember(d => d.Aborted, o => o.MapFrom(s => s.Aborted.GetValueOrDefault(0)))
                .ForMember(d => d.Deleted, o => o.MapFrom(s => s.Deleted.GetValueOrDefault(0)))
                .ForMember(
                    d => d.ExpectedReg,
                    o => o.MapFrom(s => s.Reg.GetValueOrDefault(0)))
                .ForMember(
                    d => d.ExpectedA1,
                    o => o.MapFrom(s => s.A1.GetValueOrDefault(0)))
                .ForMember(
                    d => d.ExpectedA2Sh1,
                    o => o.MapFrom(s => s.A2Sh1.GetValueOrDefault(0)))
                .ForMember(
                    d => d.ExpectedA2Sh2,
                    o => o.MapFrom(s => s.A2Sh2.GetValueOrDefault(0)))
                .ForMember(
                    d => d.ExpectedDop,
                    o => o.MapFrom(s => s.Additional.GetValueOrDefault(0)));

            // This applies the same zero flattening as the Auditorium map, but the log model names
            // its expected properties with a suffix (RegExpected and so on). SavedWorkCount and
            // BrailleKimCount are not configured here, so they depend on name matching.
            this.CreateMap<ExportScanAuditoriumLog, AuditoriumLog>()
                .ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.Code))
                .ForMember(d => d.ParticipantCount, o => o.MapFrom(s => s.ParticipantCount.GetValueOrDefault(0)))
                .ForMember(d => d.KimCount, o => o.MapFrom(s => s.KimCount.GetValueOrDefault(0)))
                .ForMember(d => d.RejectKimCount, o => o.MapFrom(s => s.RejectKimCount.GetValueOrDefault(0)))
                .ForMember(d => d.DraftCount, o => o.MapFrom(s => s.DraftCount.GetValueOrDefault(0)))
                .ForMember(d => d.Absence, o => o.MapFrom(s => s.Absence.GetValueOrDefault(0)))
                .ForMember(d => d.Aborted, o => o.MapFrom(s => s.Aborted.GetValueOrDefault(0)))
                .ForMember(d => d.Deleted, o => o.MapFrom(s => s.Deleted.GetValueOrDefault(0)))
                .ForMember(
                    d => d.RegExpected,
                    o => o.MapFrom(s => s.Reg.GetValueOrDefault(0)))
                .ForMember(
                    d => d.A1Expected,
                    o => o.MapFrom(s => s.A1.GetValueOrDefault(0)))
                .ForMember(
                    d => d.A2Sh1Expected,
                    o => o.MapFrom(s => s.A2Sh1.GetValueOrDefault(0)))
                .ForMember(
                    d => d.A2Sh2Expected,
                    o => o.MapFrom(s => s.A2Sh2.GetValueOrDefault(0)))
                .ForMember(
                    d => d.DopExpected,
                    o => o.MapFrom(s => s.Additional.GetValueOrDefault(0)));

            // All values are set in AfterMap, with one lookup per statistic type. FirstOrDefault
            // takes the first item of a type, so later duplicates are ignored, and a missing type
            // yields 0 through the null-conditional and ??. Example: the items [Images 12, Images
            // 5] give ShapePpeCount 12, and with no Ved item, VedCount is 0.
            this.CreateMap<List<StatItem>, Auditorium>()
                .AfterMap(
                    (s, d) =>
                    {
                        d.FullWorkCount = s.FirstOrDefault(a => a.StatType == ScanStats.ChoosedGroupOrTest)
                            ?.ActualCount ?? 0;
                        d.ShapePpeCount = s.FirstOrDefault(b => b.StatType == ScanStats.Images)
                            ?.ActualCount ?? 0;
                        d.VedCount = s.FirstOrDefault(e => e.StatType == ScanStats.Ved)
                            ?.ActualCount ?? 0;
                        d.Reg = s.FirstOrDefault(f => f.StatType == ScanStats.Registration)
                            ?.ActualCount ?? 0;
                        d.A1 = s.FirstOrDefault(g => g.StatType == ScanStats.A1)
                            ?.ActualCount ?? 0;
                        d.A2Sh1 = s.FirstOrDefault(i => i.StatType == ScanStats.A2Sh1)
                            ?.ActualCount ?? 0;
                        d.A2Sh2 = s.FirstOrDefault(j => j.StatType == ScanStats.A2Sh2)
                            ?.ActualCount ?? 0;
                        // Dop is read from the A2Sh3 statistic.
                        d.Dop = s.FirstOrDefault(m => m.StatType == ScanStats.A2Sh3)
                            ?.ActualCount ?? 0;
                    });

            // The code text and export time are set in AfterMap, after any name-matched values, so
            // these assignments are the final values.
            this.CreateMap<ScanAuditoriumInfo, AuditoriumStatRow>()
                .AfterMap(
                    (s, d) =>
                    {
                        // The staff code is checked first, so it never gets a numeric form. The
                        // "0000" format pads to at least four digits: Code 7 becomes "0007", and
                        // 1234 stays "1234".
                        d.AuditoriumCode = s.Code == (int)AuditoriumCodes.Staff ? "Штаб" : $"{s.Code:0000}";
                        d.ExportDate = s.ExportTime;
                    });

            this.CreateMap<ScanAuditoriumInfo, BlankScanAuditorium>()
                .AfterMap(
                    (s, d) =>
                    {
                        // This matches the AuditoriumStatRow rule, so both outputs label an
                        // auditorium the same way.
                        d.AuditoriumCode = s.Code == (int)AuditoriumCodes.Staff ? "Штаб" : $"{s.Code:0000}";
                    });

            // Blank-sheet counters are filled from statistics with the same first-match,
            // zero-when-missing rule. Besides the blank types, this map also carries the
            // not-recognized, duplicate-sheet and wrong-sequence counts.
            this.CreateMap<List<StatItem>, BlankScanAuditorium>()
                .AfterMap(
                    (s, d) =>
                    {
                        d.RegisterBlank = s.FirstOrDefault(a => a.StatType == ScanStats.Registration)
                            ?.ActualCount ?? 0;
                        d.Blank1 = s.FirstOrDefault(b => b.StatType == ScanStats.A1)
                            ?.ActualCount ?? 0;
                        d.Blank2Sh1 = s.FirstOrDefault(e => e.StatType == ScanStats.A2Sh1)
                            ?.ActualCount ?? 0;
                        d.Blank2Sh2 = s.FirstOrDefault(f => f.StatType == ScanStats.A2Sh2)
                            ?.ActualCount ?? 0;
                        // DopBlank2 reads A2Sh3, the same statistic that feeds Dop in the
                        // Auditorium map.
                        d.DopBlank2 = s.FirstOrDefault(g => g.StatType == ScanStats.A2Sh3)
                            ?.ActualCount ?? 0;
                        d.Unknown = s.FirstOrDefault(i => i.StatType == ScanStats.NotRecognized)
                            ?.ActualCount ?? 0;
                        d.Dubli = s.FirstOrDefault(j => j.StatType == ScanStats.DuplicateSheets)
                            ?.ActualCount ?? 0;
                        d.WrongSequence = s.FirstOrDefault(m => m.StatType == ScanStats.WrongSequence)
                            ?.ActualCount ?? 0;
                    });
        }
    }
}
