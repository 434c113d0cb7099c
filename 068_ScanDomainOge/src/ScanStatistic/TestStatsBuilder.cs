/*
 * Chooses which scan statistics appear in the blank, work and warning groups for a module type and
 * the blank types it allows. Expected blanks always lead the blank group, and the work group is
 * fixed.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Services.ScanStatistic.StatsBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;

namespace Scan.Domain.Oge.ScanStatistic;

internal class TestStatsBuilder : StatsBuilderBase, ITestStatsBuilder
{
	public override List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes,
		Subject subject)
	{
		var blanks = new List<ScanStats>
		{
			ScanStats.ExpectedBlanks
		};

		if (allowedBlankTypes.HasFlag(BlankBarcodeType.Blank))
			blanks.Add(ScanStats.AcceptBlankA3);

		if (allowedBlankTypes.HasFlag(BlankBarcodeType.FirstPartAndAdditional))
			blanks.Add(ScanStats.AcceptBlankA1);

		// HasFlag with this combined mask is true only when all three flags are set. Allowing
		// Protocol and RecordSheet without Additional therefore adds none of these four stats.
		if (allowedBlankTypes.HasFlag(BlankBarcodeType.Protocol | BlankBarcodeType.Additional |
		                              BlankBarcodeType.RecordSheet))
		{
			blanks.Add(ScanStats.AcceptBlankA2);
			blanks.Add(ScanStats.AcceptBlankA23);
			blanks.Add(ScanStats.AcceptBlankShape2);
			blanks.Add(ScanStats.AcceptBlankShape23);
		}

		// NotFullWork is listed only for the OgeScan module.
		if (moduleType == ModuleType.OgeScan)
			blanks.Add(ScanStats.NotFullWork);

		return blanks;
	}

	public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
	{
		return new List<ScanStats>
		{
			ScanStats.Accepted,
			ScanStats.ExportAllowed
		};
	}

	public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject,
		BlankBarcodeType allowedBlankTypes)
	{
		var warnings = new List<ScanStats>
		{
			ScanStats.DuplicateBlankErrors,
			ScanStats.SpareBlanks,
			ScanStats.CloseAuditorium,
			ScanStats.ExportForbidden,
			ScanStats.WarningBlanks,
			ScanStats.ErrorScanCount,
			ScanStats.MismatchSubject,
			ScanStats.LessExpectedBlank
		};

		// OgeScan puts OrderWarnings at the head of the list, while every other module type has
		// BadFormat appended at the end instead.
		if (moduleType == ModuleType.OgeScan)
			warnings.Insert(0, ScanStats.OrderWarnings);

		if (moduleType != ModuleType.OgeScan)
			warnings.Add(ScanStats.BadFormat);

		return warnings;
	}
}
