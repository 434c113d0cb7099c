using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Shared.Domain.Extensions;

namespace Scan.Domain.Extensions;
public static class BarcodeExtension
{
	public static string? GetEan13(this IFilterable scan)
	{
		// Participant blank types take the first 13 QR characters when a QR is present. A QrCode
		// shorter than 13 is taken whole. A zero BlankType also passes HasFlag.
		var barCode =
			(BlankBarcodeType.TotalParticipant | BlankBarcodeType.ParticipantFromUniversity | BlankBarcodeType.ParticipantFromWork | BlankBarcodeType.ParticipantFromScience).HasFlag(scan.BlankType)
				? !string.IsNullOrEmpty(scan.QrCode) ? scan.QrCode.Substring(0, System.Math.Min(13, scan.QrCode.Length)) : scan.Ean13
				: scan.Ean13;

		return barCode.IsValidEan13() ? barCode : null;
	}
}
