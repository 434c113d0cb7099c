// Replaces the outside library BarCodesUtils: the blank type and form code that a barcode value carries.
using System.Text.RegularExpressions;
using Kim.Common.Infrastructure.Enums;

namespace BarCodesUtils;

/// <summary>
/// Reads a blank's EAN-13, the 83-character blank QR (which begins with that EAN-13) or the
/// 32-digit form QR. The EAN-13's second digit names the blank: 0 registration, 1 station form,
/// 2 answer sheet 1, 3 and 4 pages 1 and 2 of answer sheet 2, 5 extra answer sheet 2.
/// </summary>
public static class BarcodeTypeDetector
{
    private static readonly Regex Ean = new(@"^2\d{12}$");
    private static readonly Regex BlankQr = new(@"^(?<ean>2\d{12})\d{15}[a-zA-Z0-9]{55}$");
    private static readonly Regex FormQr = new(@"^(?<form>\d{4})(?<sub>\d)\d{27}$");

    /// <summary>The fixed EAN-13s printed on the station forms.</summary>
    private static readonly Dictionary<string, FormStationCodes> StationForms = new()
    {
        ["2160000000474"] = FormStationCodes._1202,
        ["2160000000030"] = FormStationCodes._1204,
        ["2160000000016"] = FormStationCodes._1302,
        ["2160000000634"] = FormStationCodes._13031,
        ["2160000010039"] = FormStationCodes._1800,
        ["2160000020038"] = FormStationCodes._1800
    };

    public static BlankBarcodeType Detect(string barcode)
    {
        if (FormQr.IsMatch(barcode))
            return BlankBarcodeType.Form;

        return GetEan(barcode)?[1] switch
        {
            '0' => BlankBarcodeType.Registration,
            '1' => BlankBarcodeType.Form,
            '2' => BlankBarcodeType.Work,
            '3' => BlankBarcodeType.Datamatrix_1,
            '4' => BlankBarcodeType.Datamatrix_2,
            '5' => BlankBarcodeType.Datamatrix_3,
            _ => BlankBarcodeType.UnknownBlank
        };
    }

    /// <summary>
    /// A form QR gives its form number, with the sub-type digit when that names a form (1303 and 1
    /// give 13031); a station form's EAN-13 gives its form; anything else Unknown.
    /// </summary>
    public static FormStationCodes DetectFormStationCode(string barcode)
    {
        var form = FormQr.Match(barcode);
        if (form.Success)
        {
            var code = int.Parse(form.Groups["form"].Value);
            var withSub = code * 10 + int.Parse(form.Groups["sub"].Value);
            return (FormStationCodes)(Enum.IsDefined(typeof(FormStationCodes), withSub) ? withSub : code);
        }

        var ean = GetEan(barcode);
        return ean != null && StationForms.TryGetValue(ean, out var station) ? station : FormStationCodes.Unknown;
    }

    private static string GetEan(string barcode)
    {
        if (Ean.IsMatch(barcode))
            return barcode;
        var qr = BlankQr.Match(barcode);
        return qr.Success ? qr.Groups["ean"].Value : null;
    }
}
