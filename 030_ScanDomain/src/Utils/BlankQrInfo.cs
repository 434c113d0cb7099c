/*
 * Parses the blank's QR string in three stages, each checked by an anchored regex, and returns
 * null as soon as any stage fails. The outer string holds a barcode, a parent barcode, an exam
 * type and a 55-character encoded block. That block is passed through XorHexStrings with a key
 * taken from the barcode and must then match the decoded layout. Its last 21 hex characters are
 * turned into a 25-digit decimal string that holds the station info and print time. Any exception
 * is caught and also gives null.
 */
namespace Scan.Domain.Utils;

using System.Globalization;
using System.Numerics;
using System.Text.RegularExpressions;

using Kim.Extension;

using Scheduler.Core.Enums;

public class BlankQrInfo
{
    /// <summary> Barcode </summary>
    public string Barcode { get; private set; }

    /// <summary> Parent barcode </summary>
    public string ParentBarcode { get; private set; }

    /// <summary> GVE guid </summary>
    public string StationGuid { get; private set; }

    /// <summary> Код предмета </summary>
    public int SubjectCode { get; set; }

    /// <summary> Тип экзамена </summary>
    public ExamType ExamType { get; set; }

    /// <summary> Дата печати </summary>
    public DateTime QrDateTime { get; private set; }

    public QrStationInfo QrStationInfo { get; private set; }

    /// <summary>
    /// Outer layout: 13 + 13 + 2 + 55 = 83 characters in total.
    /// </summary>
    private const string QrPattern = @"^(?<bc>\d{13})(?<pbc>\d{13})(?<et>\d{2})(?<encoded>[a-zA-Z0-9]{55})$";
    /// <summary>
    /// Decoded layout: 32 + 2 + 21 = 55 characters, the same length as the encoded group.
    /// </summary>
    private const string DecodedPattern = @"^(?<suid>[a-zA-Z0-9]{32})(?<subjectCode>\d{2})(?<data>[a-zA-Z0-9]{21})$";
    /// <summary>
    /// Data layout: 14 + 2 + 2 + 1 + 2 + 2 + 2 = 25 digits, which matches the D25 formatting below.
    /// </summary>
    private const string DataPattern = @"^(?<stationInfo>\d{14})(?<day>\d{2})(?<month>\d{2})(?<year>\d{1})(?<hour>\d{2})(?<minute>\d{2})(?<sec>\d{2})$";

    private static readonly Regex Regex;
    private static readonly Regex DecodeddRegex;
    private static readonly Regex DataRegex;

    static BlankQrInfo()
    {
        Regex = new Regex(QrPattern);
        DecodeddRegex = new Regex(DecodedPattern);
        DataRegex = new Regex(DataPattern);
    }

    public static BlankQrInfo Parse(string qrCode)
    {
        try
        {
            var match = Regex.Match(qrCode);
            if (!match.Success)
            {
                return null;
            }

            var barcode = match.Groups["bc"].Value;
            var parentBarcode = match.Groups["pbc"].Value;
            // The key is the last five digits of the barcode.
            var encodeKey = barcode.Substring(barcode.Length - 5, 5);
            var examType = (ExamType)int.Parse(match.Groups["et"].Value);
            var decoded = match.Groups["encoded"].Value.XorHexStrings(encodeKey);

            var decodedMatch = DecodeddRegex.Match(decoded);  // Декодирование
            if (!decodedMatch.Success)
            {
                return null;
            }

            // The leading "0" keeps BigInteger from treating a high first hex digit as a sign bit.
            // D25 left-pads with zeros to 25 digits, and a value of 26 digits fails DataRegex.
            var dataString = $"{BigInteger.Parse("0" + decodedMatch.Groups["data"].Value, NumberStyles.AllowHexSpecifier):D25}";

            var stationGuid = decodedMatch.Groups["suid"].Value;
            var subjectCode = int.Parse(decodedMatch.Groups["subjectCode"].Value);

            var dataMatch = DataRegex.Match(dataString);  // Расшифровка данных: код гве, дата печати
            if (!dataMatch.Success)
            {
                return null;
            }

            var yearPostfix = dataMatch.Groups["year"].Value;
            // A single year digit of 9 maps to 2019, and any other digit d maps to 202d, so 4
            // gives 2024.
            var year = int.Parse((yearPostfix == "9" ? "201" : "202") + yearPostfix);
            var month = int.Parse(dataMatch.Groups["month"].Value);
            var day = int.Parse(dataMatch.Groups["day"].Value);
            var hour = int.Parse(dataMatch.Groups["hour"].Value);
            var min = int.Parse(dataMatch.Groups["minute"].Value);
            var sec = int.Parse(dataMatch.Groups["sec"].Value);

            var stationInfoData = dataMatch.Groups["stationInfo"].Value;

            // An impossible date, such as month 13, throws here and is turned into null by the
            // catch.
            var dt = new DateTime(year, month, day, hour, min, sec);
            return new BlankQrInfo
            {
                Barcode = barcode,
                ParentBarcode = parentBarcode,
                ExamType = examType,
                StationGuid = stationGuid,
                SubjectCode = subjectCode,
                QrStationInfo = QrStationInfo.Parse(stationInfoData),
                QrDateTime = dt,
            };
        }
        catch (Exception ex)
        {
            // Every failure, including a bad int.Parse or an out-of-range exam type, gives null
            // rather than an exception.
            return null;
        }
    }

    /// <summary>
    /// Reports success as a non-null parse result.
    /// </summary>
    public static bool TryParse(string qrCode, out BlankQrInfo qrInfo)
    {
        qrInfo = Parse(qrCode);
        return qrInfo != null;
    }
}
