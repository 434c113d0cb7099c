/*
 * Derives a display name and an export blank type for a scan from its BlankType, BlankSubType and
 * PageNo.
 */
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Scan.Domain.Shared.Entities;

namespace Scan.Domain.Shared.Extensions;

public static class ScanMetadataExtensions
{
    public static string GetBlankName(this ScanMetadata scan)
    {
        // A FormStation scan with a non-default subtype takes its name from the subtype's
        // description; every other scan uses the blank type's description.
        var blankName = scan.BlankType == BlankBarcodeType.FormStation && scan.BlankSubType != default
            ? scan.BlankSubType.GetDescription()
            : scan.BlankType.GetDescription();

        // Page 2 of a FormStation1800 subtype has "(продолжение)" added to its name. This check
        // looks only at the subtype and does not look at BlankType.
        if (scan.BlankSubType == FormStationCodes.FormStation1800 && scan.PageNo == 2)
        {
            blankName += "(продолжение)";
        }

        return blankName;
    }

    public static BlankBarcodeType GetExportBlankType(this ScanMetadata scan)
    {
        // The subtype takes priority: FormStation1800 is exported as CorrectionKim, the three
        // listed 13xx subtypes as KimAndForm, and any other subtype keeps the scan's own
        // BlankType.
        return scan.BlankSubType switch
        {
            FormStationCodes.FormStation1800 => BlankBarcodeType.CorrectionKim,
            FormStationCodes.FormStation1302 or FormStationCodes.FormStation13031
                or FormStationCodes.FormStation13033 => BlankBarcodeType.KimAndForm,
            _ => scan.BlankType
        };
    }
}
